/*
 * Shows a Windows Forms dialog that summarises how imported elements and supports were classified
 * against the Tekla model (new, unchanged, deleted, missing, ambiguous, modified) and stores the
 * user's choices in the public HandleWorkflow field. The constructor first fills HandleWorkflow
 * with defaults: import new for ambiguous and keep for missing for every Importable in the element
 * classification, and reject for each change type of parts and for support spring characteristics.
 * It then counts entries per workflow type and builds one tree per group, disabling any group that
 * has nothing to show. The radio buttons overwrite the ambiguous and missing choices for all types
 * at once. The modified tree's checkboxes, all ticked at start, become accepted changes only when
 * OK is pressed, and clicking a tagged node selects and zooms to its objects in the open model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Tekla.Structures;
using Tekla.Structures.Model;
using System.Collections;

namespace TeklaApiDLL
{
    /// <summary>
    /// The OK button has DialogResult.OK, so a caller using ShowDialog gets OK when it is pressed
    /// and can then read HandleWorkflow.
    /// </summary>
    class WorkflowResults : Form
    {
        /// <summary>
        /// Holds one choice per Importable for ambiguous and missing, and one choice per Importable
        /// and ChangeType for modified. Only the second constructor assigns it, so it stays null
        /// after the parameterless one.
        /// </summary>
        public HandleWorkflow HandleWorkflow;

        /// <summary>
        /// Set on every mouse press on the modified tree and true when that press is part of a
        /// double click. BeforeExpand and BeforeCollapse read it to cancel the toggle a double
        /// click would cause; it keeps its value until the next press.
        /// </summary>
        private bool isDoubleClick = false;

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        IContainer components;
        Button btn_ok;
        TreeView tv_modified;
        GroupBox gb_modified;
        Label label2;
        GroupBox gb_ambiguous;
        Label label3;
        RadioButton rb_keepold_ambiguous;
        RadioButton rb_importnew_ambiguous;
        TreeView tv_ambiguous;
        GroupBox gb_missing;
        TreeView tv_missing;
        GroupBox gb_new;
        TreeView tv_new;
        Label label1;
        GroupBox gb_unchanged;
        TreeView tv_unchanged;
        GroupBox gb_deleted;
        TreeView tv_deleted;
        RadioButton rb_unchanged_missing;
        RadioButton rb_remove_missing;

        internal WorkflowResults()
        {
            InitializeComponent();
            // Keeps the dialog above other top-level windows while the results are shown.
            TopMost = true;
        }
        /// <summary>
        /// supportsClassified must contain the New and Modified keys because both are indexed
        /// directly. Every elementsClassified key must be one of the six workflow types set up
        /// below, and each tuple's Item1 must be a valid index into modelParts.
        /// </summary>
        internal WorkflowResults(Dictionary<WorkflowType, List<Tuple<int, Importable>>> elementsClassified, List<ElementImport> newElements, List<ModelPart> modelParts, Dictionary<WorkflowType, List<Tuple<SupportElementImport, Tekla.Structures.Analysis.AnalysisNode>>> supportsClassified)
            : this()
        {
            // The maps start empty. The loops below add a key only the first time an Importable or
            // ChangeType is seen, so repeated entries keep the first default.
            HandleWorkflow = new HandleWorkflow()
            {
                ambiguous = new Dictionary<Importable, HandleAmbiguous>(),
                missing = new Dictionary<Importable, HandleMissing>(),
                modified = new Dictionary<Importable, Dictionary<ChangeType, HandleModified>>()
            };
            // One zeroed count table per workflow type. An elementsClassified or
            // supportsClassified key outside these six would throw KeyNotFoundException at the
            // increments below.
            Dictionary<WorkflowType, SortedDictionary<Importable, int>> classifiedWorkflowCount = new Dictionary<WorkflowType, SortedDictionary<Importable, int>>()
            {
                { WorkflowType.New, DefaultElementCount() },
                { WorkflowType.Deleted, DefaultElementCount() },
                { WorkflowType.Missing, DefaultElementCount() },
                { WorkflowType.Ambiguous, DefaultElementCount() },
                { WorkflowType.Modified, DefaultElementCount() },
                { WorkflowType.Unchanged, DefaultElementCount() },
            };
            foreach (var item in supportsClassified)
            {
                foreach (var support in item.Value)
                {
                    // Every support, whatever its workflow type, adds one to the Supports count of
                    // that type. It also ensures a Reject default for SpringCharacteristics, the
                    // only change type tracked for supports.
                    classifiedWorkflowCount[item.Key][Importable.Supports]++;
                    if (!HandleWorkflow.modified.ContainsKey(Importable.Supports))
                    {
                        HandleWorkflow.modified.Add(Importable.Supports, new Dictionary<ChangeType, HandleModified>());
                    }
                    List<ChangeType> supportChangeTypeList = new List<ChangeType>()
                    { ChangeType.SpringCharacteristics };
                    foreach (ChangeType modifiedType in supportChangeTypeList)
                    {
                        if (!HandleWorkflow.modified[Importable.Supports].ContainsKey(modifiedType))
                        {
                            HandleWorkflow.modified[Importable.Supports].Add(modifiedType, HandleModified.Reject);
                        }
                    }
                }
            }
            foreach (var item in elementsClassified)
            {
                foreach (var element in item.Value)
                {
                    // Item2 is the element's Importable. For example, two beams classified as
                    // Modified and one as Unchanged give Modified[Beams] = 2 and Unchanged[Beams]
                    // = 1.
                    classifiedWorkflowCount[item.Key][element.Item2]++;
                    if (!HandleWorkflow.ambiguous.ContainsKey(element.Item2))
                    {
                        HandleWorkflow.ambiguous.Add(element.Item2, HandleAmbiguous.ImportNew);
                    }
                    if (!HandleWorkflow.missing.ContainsKey(element.Item2))
                    {
                        HandleWorkflow.missing.Add(element.Item2, HandleMissing.Keep);
                    }
                    if (!HandleWorkflow.modified.ContainsKey(element.Item2))
                    {
                        HandleWorkflow.modified.Add(element.Item2, new Dictionary<ChangeType, HandleModified>());
                    }
                    // The change types come from the part at the element's index for every
                    // classification, not only Modified. A part with an empty ChangeTypes list
                    // adds no modified entries.
                    List<ChangeType> modifiedTypes = GetChangeTypesOfElementImport(element, modelParts);
                    foreach (ChangeType modifiedType in modifiedTypes)
                    {
                        if (!HandleWorkflow.modified[element.Item2].ContainsKey(modifiedType))
                        {
                            HandleWorkflow.modified[element.Item2].Add(modifiedType, HandleModified.Reject);
                        }
                    }
                }
            }

            // Each tree is filled from the counts gathered above. Modified is checked first
            // because elementsClassified may lack that key; passing an empty list still lets the
            // modified tree show supports alone.
            FillNewTreeView(newElements, supportsClassified[WorkflowType.New]);
            FillUnchangedTreeView(classifiedWorkflowCount[WorkflowType.Unchanged]);
            FillAmbiguousTreeView(classifiedWorkflowCount[WorkflowType.Ambiguous]);
            FillDeletedTreeView(classifiedWorkflowCount[WorkflowType.Deleted]);
            FillMissingTreeView(classifiedWorkflowCount[WorkflowType.Missing]);
            if (elementsClassified.ContainsKey(WorkflowType.Modified))
            {
                FillModifiedTreeView(elementsClassified[WorkflowType.Modified], supportsClassified[WorkflowType.Modified], modelParts);
            }
            else
            {
                FillModifiedTreeView(new List<Tuple<int, Importable>>(), supportsClassified[WorkflowType.Modified], modelParts);
            }
        }

        #region Methods
        /// <summary>
        /// Depth-first walk over the whole subtree that returns the tags of checked leaves in tree
        /// order, parents before their children's children.
        /// </summary>
        List<TreeNodeData> GetCheckedNodes(TreeNodeCollection nodes)
        {
            List<TreeNodeData> checkedNodes = new List<TreeNodeData>();
            foreach (TreeNode node in nodes)
            {
                // Only leaf nodes carry a specific ChangeType, so only checked leaves are
                // collected, also under an unchecked parent.
                if (node.Checked && node.Tag is TreeNodeData && node.Nodes.Count == 0)
                {
                    checkedNodes.Add(node.Tag as TreeNodeData);
                }
                checkedNodes.AddRange(GetCheckedNodes(node.Nodes));
            }
            return checkedNodes;
        }
        /// <summary>
        /// Only these five Importable values are keys; Other is absent. An element of any other
        /// type therefore throws when it is counted in the constructor, and iteration follows the
        /// enum order because the dictionary is sorted.
        /// </summary>
        static SortedDictionary<Importable, int> DefaultElementCount()
        {
            return new SortedDictionary<Importable, int>()
            {
                { Importable.Columns, 0 },
                { Importable.Beams, 0 },
                { Importable.Walls, 0 },
                { Importable.SlabsAndPlates, 0 },
                { Importable.Supports, 0 },
            };
        }
        /// <summary>
        /// Item1 is a position in modelParts, so an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static List<ChangeType> GetChangeTypesOfElementImport(Tuple<int, Importable> indexAndType, List<ModelPart> modelParts)
        {
            return modelParts[indexAndType.Item1].ChangeTypes;
        }
        /// <summary>
        /// Recursively sets the checkbox of every descendant of node. For leaves carrying a
        /// TreeNodeData it also copies the state into the tag's Checked field.
        /// </summary>
        static void CheckTreeViewNode(
            TreeNode node,
            bool isChecked
            )
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = isChecked;
                if (child.Tag is TreeNodeData && child.Nodes.Count == 0)
                {
                    (child.Tag as TreeNodeData).Checked = isChecked;
                }
                if (child.Nodes.Count > 0)
                {
                    CheckTreeViewNode(child, isChecked);
                }
            }
        }
        /// <summary>
        /// Ticks every top-level node and, through CheckChildren, every node beneath it.
        /// </summary>
        static void CheckAllNodes(
            TreeNodeCollection nodes
            )
        {
            foreach (TreeNode node in nodes)
            {
                node.Checked = true;
                CheckChildren(node, true);
            }
        }
        /// <summary>
        /// Post-order walk: each child's subtree is set before the child itself.
        /// </summary>
        static void CheckChildren(
            TreeNode rootNode,
            bool isChecked)
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                CheckChildren(node, isChecked);
                node.Checked = isChecked;
            }
        }
        #endregion

        #region
        /// <summary>
        /// Turns every checked leaf of the modified tree into Accept; unchecked leaves keep the
        /// Reject set in the constructor. When the group is disabled, the tree holds only a
        /// childless, ticked, tagged root that GetCheckedNodes would otherwise collect, so the
        /// gb_modified check keeps it out.
        /// </summary>
        void btn_ok_Click(object sender, EventArgs e)
        {
            if (gb_modified.Enabled)
            {
                List<TreeNodeData> modifiedCheckedNodeData = GetCheckedNodes(tv_modified.Nodes);
                foreach (var nodeData in modifiedCheckedNodeData)
                {
                    // The keys exist because each leaf's ImportableType and ChangeType come from
                    // the same modelParts change lists and support entries the constructor used
                    // for its Reject defaults.
                    HandleWorkflow.modified[nodeData.ImportableType][nodeData.ChangeType] = HandleModified.Accept;
                }
            }

            Close();
        }

        /// <summary>
        /// Wired to CheckedChanged of both ambiguous radios, so it runs for the one turning off and
        /// for the one turning on. Each run gives every existing Importable key the choice of
        /// whichever radio is checked at that moment.
        /// </summary>
        void AmbiguousChanged(object sender, EventArgs e)
        {
            Dictionary<Importable, HandleAmbiguous> modifiedHandles = new Dictionary<Importable, HandleAmbiguous>();
            foreach (var item in HandleWorkflow.ambiguous)
            {
                if (rb_importnew_ambiguous.Checked)
                {
                    modifiedHandles.Add(item.Key, HandleAmbiguous.ImportNew);
                }
                else if (rb_keepold_ambiguous.Checked)
                {
                    modifiedHandles.Add(item.Key, HandleAmbiguous.Keep);
                }
            }
            // The values are gathered in a separate dictionary and the field is replaced after the
            // loop. This way the dictionary being enumerated is not changed inside the foreach.
            this.HandleWorkflow.ambiguous = new Dictionary<Importable, HandleAmbiguous>(modifiedHandles);
        }

        /// <summary>
        /// Same pattern as AmbiguousChanged for the two missing radios: every Importable key gets
        /// Keep or Remove according to the radio that is currently checked.
        /// </summary>
        void MissingChanged(object sender, EventArgs e)
        {
            Dictionary<Importable, HandleMissing> modifiedHandles = new Dictionary<Importable, HandleMissing>();
            foreach (var item in HandleWorkflow.missing)
            {
                if (rb_unchanged_missing.Checked)
                {
                    modifiedHandles.Add(item.Key, HandleMissing.Keep);
                }
                else if (rb_remove_missing.Checked)
                {
                    modifiedHandles.Add(item.Key, HandleMissing.Remove);
                }
            }
            this.HandleWorkflow.missing = new Dictionary<Importable, HandleMissing>(modifiedHandles);
        }
        /// <summary>
        /// AfterCheck handler that pushes the new state of a node to all its descendants. Unticking
        /// a type node therefore unticks all of its change-type leaves, and unticking the root
        /// unticks everything.
        /// </summary>
        void ModifiedChanged(object sender, TreeViewEventArgs e)
        {
            CheckTreeViewNode(e.Node, e.Node.Checked);
        }

        /// <summary>
        /// Reacts only to mouse selections of nodes that carry TreeNodeData, which in this class
        /// are only modified-tree nodes. Clearing SelectedNode afterwards lets a second click on
        /// the same node raise AfterSelect again.
        /// </summary>
        void SelectRelatedElementsAfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Action == TreeViewAction.ByMouse && e.Node.Tag is TreeNodeData)
            {
                Model model = new Model();
                TreeNodeData tag = e.Node.Tag as TreeNodeData;
                List<ModelObject> objects = new List<ModelObject>();
                foreach (Identifier item in tag.RelatedElements)
                {
                    // Identifiers that no longer resolve to a model object are skipped, so the
                    // selection contains only objects that still exist.
                    ModelObject mo = model.SelectModelObject(item);
                    if (mo != null)
                    {
                        objects.Add(mo);
                    }
                }
                Tekla.Structures.Model.UI.ModelObjectSelector mos = new Tekla.Structures.Model.UI.ModelObjectSelector();
                mos.Select(new ArrayList(objects));
                // After the selection is set in the model, this runs the ZoomToSelected action so
                // the view frames those objects.
                Tekla.Structures.ModelInternal.Operation.dotStartAction("ZoomToSelected", "");
            }
            (sender as TreeView).SelectedNode = null;
        }
        /// <summary>
        /// Flattens the identifier lists of all change types and removes duplicates. A part listed
        /// under two change types is counted once here.
        /// </summary>
        static List<Identifier> CollectIds(
            Dictionary<ChangeType, Tuple<int, List<Identifier>>> changes
            )
        {
            List<Identifier> result = new List<Identifier>();
            foreach (var item in changes)
            {
                result.AddRange(item.Value.Item2);
            }
            return result.Distinct().ToList();
        }
        /// <summary>
        /// Same flattening one level up, over every Importable, with duplicates removed again
        /// across types.
        /// </summary>
        static List<Identifier> CollectIds(
            Dictionary<Importable, Dictionary<ChangeType, Tuple<int, List<Identifier>>>> changesByType
            )
        {
            List<Identifier> result = new List<Identifier>();
            foreach (var item in changesByType)
            {
                result.AddRange(CollectIds(item.Value));
            }
            return result.Distinct().ToList();
        }
        /// <summary>
        /// Builds one entry per Importable and ChangeType, holding a count and the identifiers
        /// involved. It then turns these into a three-level tree: a root, one node per type and one
        /// leaf per change type.
        /// </summary>
        void FillModifiedTreeView(
            List<Tuple<int, Importable>> modifiedData,
            List<Tuple<SupportElementImport, Tekla.Structures.Analysis.AnalysisNode>> supports,
            List<ModelPart> modelParts)
        {
            Dictionary<Importable, Dictionary<ChangeType, Tuple<int, List<Identifier>>>> elementComplexCount = new Dictionary<Importable, Dictionary<ChangeType, Tuple<int, List<Identifier>>>>();
            foreach (var item in modifiedData)
            {
                if (!elementComplexCount.ContainsKey(item.Item2))
                {
                    elementComplexCount.Add(item.Item2, new Dictionary<ChangeType, Tuple<int, List<Identifier>>>());
                }
                // A part with several change types adds its identifier to each of them.
                List<ChangeType> modifiedTypes = GetChangeTypesOfElementImport(item, modelParts);
                Identifier identifier = modelParts[item.Item1].Part.Identifier;
                foreach (ChangeType changeType in modifiedTypes)
                {
                    if (!elementComplexCount[item.Item2].ContainsKey(changeType))
                    {
                        elementComplexCount[item.Item2].Add(changeType, new Tuple<int, List<Identifier>>(0, new List<Identifier>()));
                    }
                    // A tuple cannot be changed, so it is replaced by one with the count raised by
                    // one and a copy of the list; the next line then appends to that copy. For
                    // example, two parts with the same change type go from (0, []) to (1, [id1])
                    // to (2, [id1, id2]).
                    elementComplexCount[item.Item2][changeType] = new Tuple<int, List<Identifier>>(elementComplexCount[item.Item2][changeType].Item1 + 1, new List<Identifier>(elementComplexCount[item.Item2][changeType].Item2));
                    elementComplexCount[item.Item2][changeType].Item2.Add(identifier);
                }
            }
            foreach (var supportData in supports)
            {
                if (!elementComplexCount.ContainsKey(Importable.Supports))
                {
                    elementComplexCount.Add(Importable.Supports, new Dictionary<ChangeType, Tuple<int, List<Identifier>>>());
                }
                if (!elementComplexCount[Importable.Supports].ContainsKey(ChangeType.SpringCharacteristics))
                {
                    elementComplexCount[Importable.Supports].Add(ChangeType.SpringCharacteristics, new Tuple<int, List<Identifier>>(0, new List<Identifier>()));
                }
                // Same immutable-tuple replacement as for parts: each support adds one to the
                // SpringCharacteristics count and the identifier of its analysis node to its list.
                elementComplexCount[Importable.Supports][ChangeType.SpringCharacteristics] = new Tuple<int, List<Identifier>>(elementComplexCount[Importable.Supports][ChangeType.SpringCharacteristics].Item1 + 1, new List<Identifier>(elementComplexCount[Importable.Supports][ChangeType.SpringCharacteristics].Item2));
                elementComplexCount[Importable.Supports][ChangeType.SpringCharacteristics].Item2.Add(supportData.Item2.ID);
            }


            // Clearing first lets the tree be rebuilt without keeping earlier nodes.
            tv_modified.Nodes.Clear();
            // The root node's tag has no ChangeType or ImportableType value set, so clicking it
            // selects every modified part and support identifier collected.
            TreeNode allNode = new TreeNode();
            allNode.Tag = new TreeNodeData()
            {
                RelatedElements = CollectIds(elementComplexCount)
            };

            foreach (var importable in elementComplexCount)
            {
                int count = importable.Value.Sum(x => x.Value.Item1);
                TreeNode importableNode = new TreeNode();
                importableNode.Tag = new TreeNodeData()
                {
                    ImportableType = importable.Key,
                    RelatedElements = CollectIds(importable.Value),
                };
                // Type nodes show distinct identifiers, while leaves show per-change counts. A
                // beam with two change types adds 1 here and 1 to each of two leaves.
                importableNode.Text = importable.Key.ToFriendlyString() + " (" + (importableNode.Tag as TreeNodeData).RelatedElements.Count.ToString() + ")";
                foreach (var item in importable.Value)
                {
                    TreeNode changeNode = new TreeNode(item.Key.ToFriendlyString() + " (" + item.Value.Item1.ToString() + ")")
                    {
                        Tag = new TreeNodeData()
                        {
                            ImportableType = importable.Key,
                            ChangeType = item.Key,
                            RelatedElements = new List<Identifier>(item.Value.Item2),
                        }
                    };
                    importableNode.Nodes.Add(changeNode);
                }
                allNode.Nodes.Add(importableNode);
            }
            // Root label uses the distinct count across all types, so it can be smaller than the
            // sum of the leaf counts.
            allNode.Text = "All modified elements (" + (allNode.Tag as TreeNodeData).RelatedElements.Count.ToString() + ")";
            tv_modified.Nodes.Add(allNode);
            tv_modified.ExpandAll();
            // Every box starts ticked, so pressing OK without changing anything accepts every
            // listed change.
            CheckAllNodes(tv_modified.Nodes);

            // With no type nodes, the group is disabled, and btn_ok_Click then leaves the modified
            // defaults at Reject.
            if (allNode.Nodes.Count == 0)
            {
                gb_modified.Enabled = false;
            }
        }
        /// <summary>
        /// Counts new elements by their own ImportableType plus one Supports entry per new support.
        /// It shows only the types with a non-zero count under a root that holds the total.
        /// </summary>
        void FillNewTreeView(
            List<ElementImport> newElements,
            List<Tuple<SupportElementImport, Tekla.Structures.Analysis.AnalysisNode>> newSupports)
        {
            // Unlike DefaultElementCount, this also includes Other. Children appear in insertion
            // order because this is a plain Dictionary.
            Dictionary<Importable, int> elementCount = new Dictionary<Importable, int>()
            {
                { Importable.Columns, 0 },
                { Importable.Beams, 0 },
                { Importable.Walls, 0 },
                { Importable.SlabsAndPlates, 0 },
                { Importable.Supports, 0 },
                { Importable.Other, 0 }
            };

            Model currentModel = new Model();

            foreach (ElementImport element in newElements)
            {
                elementCount[element.ImportableType]++;
            }
            foreach (var item in newSupports)
            {
                elementCount[Importable.Supports]++;
            }

            tv_new.Nodes.Clear();

            // The total is the sum of all six counts, for example 3 beams + 2 supports = 5.
            TreeNode allNode = new TreeNode("All new elements (" + elementCount.Sum(x => x.Value).ToString() + ")");
            foreach (var item in elementCount)
            {
                if (item.Value > 0)
                {
                    TreeNode node = new TreeNode(item.Key.ToFriendlyString() + " (" + item.Value.ToString() + ")");
                    allNode.Nodes.Add(node);
                }
            }
            tv_new.Nodes.Add(allNode);
            tv_new.ExpandAll();

            // The group is disabled when every count is zero, leaving only the root.
            if (allNode.Nodes.Count == 0)
            {
                gb_new.Enabled = false;
            }
        }
        /// <summary>
        /// Shows non-zero counts from the sorted table in enum order under a root with the total.
        /// These nodes carry no tag, so selecting one only clears the selection.
        /// </summary>
        void FillUnchangedTreeView(
            SortedDictionary<Importable, int> elementCount
            )
        {
            tv_unchanged.Nodes.Clear();

            TreeNode allNode = new TreeNode("All unchanged elements (" + elementCount.Sum(x => x.Value).ToString() + ")");
            foreach (var item in elementCount)
            {
                if (item.Value > 0)
                {
                    TreeNode node = new TreeNode(item.Key.ToFriendlyString() + " (" + item.Value.ToString() + ")");
                    allNode.Nodes.Add(node);
                }
            }
            tv_unchanged.Nodes.Add(allNode);
            tv_unchanged.ExpandAll();

            if (allNode.Nodes.Count == 0)
            {
                gb_unchanged.Enabled = false;
            }
        }
        /// <summary>
        /// Replaces the designer's sample nodes with the ambiguous counts. When there are none, it
        /// also hides both radios so no choice is shown.
        /// </summary>
        void FillAmbiguousTreeView(
            SortedDictionary<Importable, int> elementCount
            )
        {
            tv_ambiguous.Nodes.Clear();

            TreeNode allNode = new TreeNode("All ambiguous elements (" + elementCount.Sum(x => x.Value).ToString() + ")");
            foreach (var item in elementCount)
            {
                if (item.Value > 0)
                {
                    TreeNode node = new TreeNode(item.Key.ToFriendlyString() + " (" + item.Value.ToString() + ")");
                    allNode.Nodes.Add(node);
                }
            }
            tv_ambiguous.Nodes.Add(allNode);
            tv_ambiguous.ExpandAll();

            if (allNode.Nodes.Count == 0)
            {
                rb_importnew_ambiguous.Visible = false;
                rb_keepold_ambiguous.Visible = false;
                gb_ambiguous.Enabled = false;
            }
        }
        /// <summary>
        /// Same layout as the unchanged tree for deleted counts. Its nodes also carry no tag, so
        /// clicking them selects nothing in the model.
        /// </summary>
        void FillDeletedTreeView(
            SortedDictionary<Importable, int> elementCount
            )
        {
            tv_deleted.Nodes.Clear();

            TreeNode allNode = new TreeNode("All deleted elements (" + elementCount.Sum(x => x.Value).ToString() + ")");
            foreach (var item in elementCount)
            {
                if (item.Value > 0)
                {
                    TreeNode node = new TreeNode(item.Key.ToFriendlyString() + " (" + item.Value.ToString() + ")");
                    allNode.Nodes.Add(node);
                }
            }
            tv_deleted.Nodes.Add(allNode);
            tv_deleted.ExpandAll();
            if (allNode.Nodes.Count == 0)
            {
                gb_deleted.Enabled = false;
            }
        }
        /// <summary>
        /// Same layout for missing counts; the group, including its radios, is disabled when every
        /// count is zero.
        /// </summary>
        void FillMissingTreeView(
            SortedDictionary<Importable, int> elementCount
            )
        {
            tv_missing.Nodes.Clear();

            TreeNode allNode = new TreeNode("All missing elements (" + elementCount.Sum(x => x.Value).ToString() + ")");
            foreach (var item in elementCount)
            {
                if (item.Value > 0)
                {
                    TreeNode node = new TreeNode(item.Key.ToFriendlyString() + " (" + item.Value.ToString() + ")");
                    allNode.Nodes.Add(node);
                }
            }
            tv_missing.Nodes.Add(allNode);
            tv_missing.ExpandAll();

            if (allNode.Nodes.Count == 0)
            {
                gb_missing.Enabled = false;
            }
        }
        void BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // when selected node is expanded or collapsed you cannot do it with mouse, so it is possible to select related elements in Model instead
            if (isDoubleClick && e.Action == TreeViewAction.Collapse)
            {
                e.Cancel = true;
            }
        }
        void BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // when selected note is expanded or collapsed though can not be done with mouse, so it is possible to select related elements in Model instead
            if (isDoubleClick && e.Action == TreeViewAction.Expand)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// MouseDown is raised before the expand or collapse that a double click triggers, so the
        /// flag is already set when BeforeExpand and BeforeCollapse check it.
        /// </summary>
        void ModifiedMouseDown(object sender, MouseEventArgs e)
        {
            isDoubleClick = e.Clicks > 1;
        }
        #endregion

        #region Design
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Also releases the controls through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node3");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node4");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Beams", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("All elements", new System.Windows.Forms.TreeNode[] {
            treeNode3});
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TeklaApiDLL.WorkflowResults));
            this.btn_ok = new System.Windows.Forms.Button();
            this.tv_modified = new System.Windows.Forms.TreeView();
            this.gb_modified = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.gb_ambiguous = new System.Windows.Forms.GroupBox();
            this.rb_keepold_ambiguous = new System.Windows.Forms.RadioButton();
            this.rb_importnew_ambiguous = new System.Windows.Forms.RadioButton();
            this.tv_ambiguous = new System.Windows.Forms.TreeView();
            this.label3 = new System.Windows.Forms.Label();
            this.gb_missing = new System.Windows.Forms.GroupBox();
            this.rb_remove_missing = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rb_unchanged_missing = new System.Windows.Forms.RadioButton();
            this.tv_missing = new System.Windows.Forms.TreeView();
            this.gb_new = new System.Windows.Forms.GroupBox();
            this.tv_new = new System.Windows.Forms.TreeView();
            this.gb_unchanged = new System.Windows.Forms.GroupBox();
            this.tv_unchanged = new System.Windows.Forms.TreeView();
            this.gb_deleted = new System.Windows.Forms.GroupBox();
            this.tv_deleted = new System.Windows.Forms.TreeView();
            this.gb_modified.SuspendLayout();
            this.gb_ambiguous.SuspendLayout();
            this.gb_missing.SuspendLayout();
            this.gb_new.SuspendLayout();
            this.gb_unchanged.SuspendLayout();
            this.gb_deleted.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_ok
            // 
            this.btn_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_ok.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_ok.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btn_ok.Location = new System.Drawing.Point(517, 546);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 21;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // tv_modified
            // 
            this.tv_modified.CheckBoxes = true;
            this.tv_modified.Location = new System.Drawing.Point(6, 53);
            this.tv_modified.Name = "tv_modified";
            this.tv_modified.Size = new System.Drawing.Size(282, 279);
            this.tv_modified.TabIndex = 40;
            this.tv_modified.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ModifiedChanged);
            this.tv_modified.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.BeforeCollapse);
            this.tv_modified.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.BeforeExpand);
            this.tv_modified.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SelectRelatedElementsAfterSelect);
            this.tv_modified.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ModifiedMouseDown);
            // 
            // gb_modified
            // 
            this.gb_modified.Controls.Add(this.label2);
            this.gb_modified.Controls.Add(this.tv_modified);
            this.gb_modified.Location = new System.Drawing.Point(12, 169);
            this.gb_modified.Name = "gb_modified";
            this.gb_modified.Size = new System.Drawing.Size(294, 370);
            this.gb_modified.TabIndex = 41;
            this.gb_modified.TabStop = false;
            this.gb_modified.Text = "Modified elements";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 21);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(225, 29);
            this.label2.TabIndex = 41;
            this.label2.Text = "Select which changes would you like to accept.";
            // 
            // gb_ambiguous
            // 
            this.gb_ambiguous.Controls.Add(this.rb_keepold_ambiguous);
            this.gb_ambiguous.Controls.Add(this.rb_importnew_ambiguous);
            this.gb_ambiguous.Controls.Add(this.tv_ambiguous);
            this.gb_ambiguous.Controls.Add(this.label3);
            this.gb_ambiguous.Location = new System.Drawing.Point(312, 169);
            this.gb_ambiguous.Name = "gb_ambiguous";
            this.gb_ambiguous.Size = new System.Drawing.Size(288, 150);
            this.gb_ambiguous.TabIndex = 42;
            this.gb_ambiguous.TabStop = false;
            this.gb_ambiguous.Text = "Ambiguous elements";
            // 
            // rb_keepold_ambiguous
            // 
            this.rb_keepold_ambiguous.BackColor = System.Drawing.SystemColors.Window;
            this.rb_keepold_ambiguous.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rb_keepold_ambiguous.Location = new System.Drawing.Point(73, 102);
            this.rb_keepold_ambiguous.Name = "rb_keepold_ambiguous";
            this.rb_keepold_ambiguous.Size = new System.Drawing.Size(181, 17);
            this.rb_keepold_ambiguous.TabIndex = 43;
            this.rb_keepold_ambiguous.TabStop = true;
            this.rb_keepold_ambiguous.Text = "Keep the old elements";
            this.rb_keepold_ambiguous.UseVisualStyleBackColor = false;
            this.rb_keepold_ambiguous.CheckedChanged += new System.EventHandler(this.AmbiguousChanged);
            // 
            // rb_importnew_ambiguous
            // 
            this.rb_importnew_ambiguous.BackColor = System.Drawing.SystemColors.Window;
            this.rb_importnew_ambiguous.Checked = true;
            this.rb_importnew_ambiguous.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rb_importnew_ambiguous.Location = new System.Drawing.Point(73, 86);
            this.rb_importnew_ambiguous.Name = "rb_importnew_ambiguous";
            this.rb_importnew_ambiguous.Size = new System.Drawing.Size(203, 17);
            this.rb_importnew_ambiguous.TabIndex = 42;
            this.rb_importnew_ambiguous.TabStop = true;
            this.rb_importnew_ambiguous.Text = "Import new and delete old elements";
            this.rb_importnew_ambiguous.UseVisualStyleBackColor = false;
            this.rb_importnew_ambiguous.CheckedChanged += new System.EventHandler(this.AmbiguousChanged);
            // 
            // tv_ambiguous
            // 
            this.tv_ambiguous.Location = new System.Drawing.Point(9, 52);
            this.tv_ambiguous.Name = "tv_ambiguous";
            treeNode1.Name = "Node3";
            treeNode1.Text = "Node3";
            treeNode2.Name = "Node4";
            treeNode2.Text = "Node4";
            treeNode3.Name = "Node1";
            treeNode3.Text = "Beams";
            treeNode4.Name = "Node0";
            treeNode4.Text = "All elements";
            this.tv_ambiguous.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode4});
            this.tv_ambiguous.ShowPlusMinus = false;
            this.tv_ambiguous.Size = new System.Drawing.Size(271, 92);
            this.tv_ambiguous.TabIndex = 41;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 21);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(204, 28);
            this.label3.TabIndex = 0;
            this.label3.Text = "Select what shall we do with ambiguous comparison results.";
            // 
            // gb_missing
            // 
            this.gb_missing.Controls.Add(this.rb_remove_missing);
            this.gb_missing.Controls.Add(this.label1);
            this.gb_missing.Controls.Add(this.rb_unchanged_missing);
            this.gb_missing.Controls.Add(this.tv_missing);
            this.gb_missing.Location = new System.Drawing.Point(312, 325);
            this.gb_missing.Name = "gb_missing";
            this.gb_missing.Size = new System.Drawing.Size(288, 215);
            this.gb_missing.TabIndex = 45;
            this.gb_missing.TabStop = false;
            this.gb_missing.Text = "Elements missing from the file";
            // 
            // rb_remove_missing
            // 
            this.rb_remove_missing.AutoSize = true;
            this.rb_remove_missing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rb_remove_missing.Location = new System.Drawing.Point(17, 72);
            this.rb_remove_missing.Name = "rb_remove_missing";
            this.rb_remove_missing.Size = new System.Drawing.Size(166, 17);
            this.rb_remove_missing.TabIndex = 48;
            this.rb_remove_missing.Text = "Remove them from the project";
            this.rb_remove_missing.UseVisualStyleBackColor = true;
            this.rb_remove_missing.CheckedChanged += new System.EventHandler(this.MissingChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(276, 28);
            this.label1.TabIndex = 44;
            this.label1.Text = "Select what would you like to do with elements that cannot be found in the imported file.";
            // 
            // rb_unchanged_missing
            // 
            this.rb_unchanged_missing.AutoSize = true;
            this.rb_unchanged_missing.Checked = true;
            this.rb_unchanged_missing.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rb_unchanged_missing.Location = new System.Drawing.Point(17, 54);
            this.rb_unchanged_missing.Name = "rb_unchanged_missing";
            this.rb_unchanged_missing.Size = new System.Drawing.Size(137, 17);
            this.rb_unchanged_missing.TabIndex = 47;
            this.rb_unchanged_missing.TabStop = true;
            this.rb_unchanged_missing.Text = "Leave them unchanged";
            this.rb_unchanged_missing.UseVisualStyleBackColor = true;
            this.rb_unchanged_missing.CheckedChanged += new System.EventHandler(this.MissingChanged);
            // 
            // tv_missing
            // 
            this.tv_missing.Location = new System.Drawing.Point(9, 100);
            this.tv_missing.Name = "tv_missing";
            this.tv_missing.Size = new System.Drawing.Size(184, 105);
            this.tv_missing.TabIndex = 43;
            // 
            // gb_new
            // 
            this.gb_new.Controls.Add(this.tv_new);
            this.gb_new.Location = new System.Drawing.Point(12, 12);
            this.gb_new.Name = "gb_new";
            this.gb_new.Size = new System.Drawing.Size(192, 151);
            this.gb_new.TabIndex = 44;
            this.gb_new.TabStop = false;
            this.gb_new.Text = "New elements";
            // 
            // tv_new
            // 
            this.tv_new.Location = new System.Drawing.Point(6, 24);
            this.tv_new.Name = "tv_new";
            this.tv_new.ShowPlusMinus = false;
            this.tv_new.Size = new System.Drawing.Size(178, 120);
            this.tv_new.TabIndex = 42;
            // 
            // gb_unchanged
            // 
            this.gb_unchanged.Controls.Add(this.tv_unchanged);
            this.gb_unchanged.Location = new System.Drawing.Point(210, 12);
            this.gb_unchanged.Name = "gb_unchanged";
            this.gb_unchanged.Size = new System.Drawing.Size(192, 151);
            this.gb_unchanged.TabIndex = 45;
            this.gb_unchanged.TabStop = false;
            this.gb_unchanged.Text = "Unchanged elements";
            // 
            // tv_unchanged
            // 
            this.tv_unchanged.Location = new System.Drawing.Point(6, 24);
            this.tv_unchanged.Name = "tv_unchanged";
            this.tv_unchanged.ShowPlusMinus = false;
            this.tv_unchanged.Size = new System.Drawing.Size(178, 120);
            this.tv_unchanged.TabIndex = 42;
            this.tv_unchanged.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SelectRelatedElementsAfterSelect);
            // 
            // gb_deleted
            // 
            this.gb_deleted.Controls.Add(this.tv_deleted);
            this.gb_deleted.Location = new System.Drawing.Point(408, 12);
            this.gb_deleted.Name = "gb_deleted";
            this.gb_deleted.Size = new System.Drawing.Size(192, 151);
            this.gb_deleted.TabIndex = 46;
            this.gb_deleted.TabStop = false;
            this.gb_deleted.Text = "Deleted elements";
            // 
            // tv_deleted
            // 
            this.tv_deleted.Location = new System.Drawing.Point(6, 24);
            this.tv_deleted.Name = "tv_deleted";
            this.tv_deleted.ShowPlusMinus = false;
            this.tv_deleted.Size = new System.Drawing.Size(178, 120);
            this.tv_deleted.TabIndex = 42;
            this.tv_deleted.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SelectRelatedElementsAfterSelect);
            // 
            // WorkflowResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 581);
            this.Controls.Add(this.gb_deleted);
            this.Controls.Add(this.gb_unchanged);
            this.Controls.Add(this.gb_missing);
            this.Controls.Add(this.gb_new);
            this.Controls.Add(this.gb_ambiguous);
            this.Controls.Add(this.gb_modified);
            this.Controls.Add(this.btn_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WorkflowResults";
            this.Text = "Workflow Results";
            this.gb_modified.ResumeLayout(false);
            this.gb_ambiguous.ResumeLayout(false);
            this.gb_missing.ResumeLayout(false);
            this.gb_missing.PerformLayout();
            this.gb_new.ResumeLayout(false);
            this.gb_unchanged.ResumeLayout(false);
            this.gb_deleted.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Tag on modified-tree nodes. The root leaves ImportableType and ChangeType at their
        /// default values, type nodes set only ImportableType, and leaves set both, which
        /// btn_ok_Click uses as keys.
        /// </summary>
        class TreeNodeData
        {
            public Importable ImportableType;
            public ChangeType ChangeType;
            /// <summary>
            /// Identifiers of the parts and analysis nodes that the node stands for; they are
            /// selected in the model when the node is clicked.
            /// </summary>
            public List<Identifier> RelatedElements;
            /// <summary>
            /// Set for leaves by CheckTreeViewNode to mirror the node's checkbox.
            /// </summary>
            public bool Checked;
        }
    }

}
