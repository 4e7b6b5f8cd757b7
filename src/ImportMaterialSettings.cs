/*
 * Shows a dialog for matching imported material entries to Tekla catalog materials, and it edits
 * the caller's list in place. The constructor only builds the controls. FillLists must then load
 * the catalog into the right tree and the imported entries, grouped by type, into the left tree.
 * The arrow button copies the right-hand choice onto the selected left leaf, or onto every leaf
 * under a selected heading, turns those nodes black and moves to the next red node. On closing
 * with OK, each leaf's choice is copied to every list entry that shares its name and import type.
 */
using Tekla.Structures.Catalogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeklaApiDLL
{
    public class ImportMaterialSettings : Form
    {
        /// <summary>
        /// The caller's list, read when the trees are filled and written back on OK; its first
        /// entry is skipped in both places.
        /// </summary>
        List<MaterialImport> materials;
        /// <summary>
        /// Holds one leaf per named imported entry; on OK, the form reads each leaf's Tag and
        /// spreads its values to matching entries.
        /// </summary>
        List<TreeNode> materialNodes = new List<TreeNode>();

        internal ImportMaterialSettings(List<MaterialImport> materials)
        {
            this.materials = materials;
            InitializeComponent();
            SetCaptions();
        }

        /// <summary>
        /// Each call appends nodes without clearing either tree, so it is meant to run once after
        /// construction.
        /// </summary>
        internal void FillLists()
        {
            FillTreeView();
            FillImportedMats();
        }

        void FillTreeView()
        {
            //Tekla anyagok lekérése
            Dictionary<string, List<MaterialItem>> materialsByType = new Dictionary<string, List<MaterialItem>>();
            // Catalog items rejected by Utils.IsMaterialEmpty are left out, and the rest are
            // bucketed under their ToFriendlyString label.
            MaterialItemEnumerator items = new CatalogHandler().GetMaterialItems();
            while (items.MoveNext())
            {
                MaterialItem actualItem = items.Current;
                if (!Utils.IsMaterialEmpty(actualItem))
                {
                    string type = actualItem.Type.ToFriendlyString();
                    if (!materialsByType.ContainsKey(type))
                    {
                        materialsByType.Add(type, new List<MaterialItem>());
                    }
                    materialsByType[type].Add(actualItem);
                }
            }
            //anyagok rendezése név szerint
            foreach (var item in materialsByType)
            {
                // Sorting uses string.CompareTo, which is culture-sensitive, so the order follows
                // the current culture's rules.
                item.Value.Sort((x, y) => x.MaterialName.CompareTo(y.MaterialName));
            }
            foreach(var item in materialsByType)
            {
                TreeNode teklaMatType = tvTeklaMaterials.Nodes.Add(item.Key);
                // The designer gives the tree a bold font, so headings stay bold and leaves must
                // be set to regular explicitly.
                teklaMatType.NodeFont = new Font(tvTeklaMaterials.Font, FontStyle.Bold);
                foreach (var foundMaterial in item.Value)   
                {
                    TreeNode matNode = teklaMatType.Nodes.Add(foundMaterial.MaterialName);
                    // The catalog item rides in the Tag, and ProcessNode assigns it to the
                    // imported entry.
                    matNode.Tag = foundMaterial;
                    matNode.NodeFont = new Font(tvTeklaMaterials.Font, FontStyle.Regular);
                }
            }
            // This root node has a null Tag and stands for creating a new material. Both
            // AfterSelect handlers recognise it only by this exact text.
            TreeNode node = tvTeklaMaterials.Nodes.Add("Create new material");
            node.Tag = null;
        }

        void FillImportedMats()
        {
            // One heading is created per TypeCodeStr value.
            var materialGroups = materials
                .Skip(1)
                .GroupBy(x => x.TypeCodeStr(), x => x);
            // A group whose names are all empty would give a heading with no leaves, so it is
            // dropped.
            var namedGroups = materialGroups.Where(g => g.Any(x => x.Name != ""));
            foreach (var typeGroup in namedGroups)
            {
                // The group keyed "Nope" gets no heading and its entries get no nodes.
                if (typeGroup.Key == "Nope") continue;
                TreeNode typeNode = tvImportedMaterials.Nodes.Add(typeGroup.Key);
                typeNode.NodeFont = new Font(tvImportedMaterials.Font, FontStyle.Bold);
                foreach (var mtrl in typeGroup)
                {
                    // Entries with an empty name get no node, so they are not in materialNodes
                    // either.
                    if (mtrl.Name == "") continue;
                    // A null name passes the empty-string check above and is shown as "Unknown";
                    // other names are shown trimmed.
                    TreeNode matNode = typeNode.Nodes.Add(mtrl.Name?.Trim() ?? "Unknown");
                    matNode.Tag = mtrl;
                    // Red marks an entry with no assigned material; FindNextUnsolvedNode relies on
                    // this colour to find open work.
                    matNode.ForeColor = mtrl.AssignedMaterial == null ? Color.Red : Color.Black;
                    matNode.NodeFont = new Font(tvImportedMaterials.Font, FontStyle.Regular);
                    materialNodes.Add(matNode);
                }
            }
            tvImportedMaterials.ExpandAll();
        }

        void SetCaptions()
        {
            this.Text = "Mapping imported materials to Tekla materials";
            lbAxisMats.Text = "Imported materials";
            lbTeklaMats.Text = "Materials in Tekla";
            button2.Text = "Cancel";
        }

        #region logic
        /// <summary>
        /// Searches depth-first and checks each node before its children, so the first red node in
        /// display order wins. Only leaves are ever coloured red.
        /// </summary>
        static bool FindNextUnsolvedNode(IEnumerable nodes, ref TreeNode found)
        {
            foreach (TreeNode item in nodes)
            {
                if (item.ForeColor == Color.Red)
                {
                    found = item;
                    return true;
                }
                if (FindNextUnsolvedNode(item.Nodes, ref found))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A leaf answers for its own entry. A heading has a null Tag, so it answers true if any
        /// descendant has an assignment. A null node gives false.
        /// </summary>
        static bool MarVannakTarsitottElemek(TreeNode importedMaterialNode)
        {
            if (importedMaterialNode == null) return false;
            MaterialImport importedMaterial = (MaterialImport)importedMaterialNode.Tag;
            if (importedMaterial != null) return importedMaterial.AssignedMaterial != null;
            return importedMaterialNode.Nodes.Cast<TreeNode>().Any(MarVannakTarsitottElemek);
        }

        /// <summary>
        /// With a catalog node, a leaf gets that item, loses CreateMaterial and is marked as chosen
        /// by the user. With the null-Tag create node, only CreateMaterial is set and
        /// AssignedMaterial keeps its old value. Either way the leaf turns black. A heading passes
        /// the same Tekla node to each child.
        /// </summary>
        static void ProcessNode(TreeNode importedMaterialNode, TreeNode teklaMaterialNode)
        {
            if (importedMaterialNode == null || teklaMaterialNode == null) return;
            MaterialImport importedMaterial = (MaterialImport)importedMaterialNode.Tag;
            if (importedMaterial != null)
            {
                if (teklaMaterialNode.Tag != null)
                {
                    importedMaterial.CreateMaterial = false;
                    importedMaterial.AssignedMaterial = (MaterialItem)teklaMaterialNode.Tag;
                    importedMaterial.MatRecType = MaterialRecognitionType.User;
                }
                else
                {
                    importedMaterial.CreateMaterial = true;
                }
                importedMaterialNode.Tag = importedMaterial;
                importedMaterialNode.ForeColor = Color.Black;
            }
            else
            {
                foreach (TreeNode item in importedMaterialNode.Nodes)
                {
                    ProcessNode(item, teklaMaterialNode);
                }
            }
        }

        #endregion

        #region eventhandlers

        private void btnApply_Click(object sender, EventArgs e)
        {
            // With nothing selected on the left, the check below gives false and ProcessNode
            // returns at once.
            TreeNode importedNodeToSolve = tvImportedMaterials.SelectedNode;
            TreeNode teklaMaterial = tvTeklaMaterials.SelectedNode;
            if (MarVannakTarsitottElemek(importedNodeToSolve))
            {
                // Answering No leaves every entry unchanged.
                if (MessageBox.Show("Some of the selected elements already have a material.\nOverwite?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.No) return;
            }
            ProcessNode(importedNodeToSolve, teklaMaterial);
            TreeNode next = null;
            // Changing the selection fires tvImportedMaterials_AfterSelect, which recomputes the
            // button state; if no red node remains, the selection stays put.
            if (FindNextUnsolvedNode(tvImportedMaterials.Nodes, ref next)) tvImportedMaterials.SelectedNode = next;
        }

        private void tvImportedMaterials_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (tvTeklaMaterials.SelectedNode == null)
            {
                btnApply.Enabled = false;
                return;
            }
            // The button is enabled only if the Tekla node is a catalog item or the create node.
            // Tekla type headings also have a null Tag but different text, so they disable it.
            bool isValid = tvTeklaMaterials.SelectedNode.Tag != null || tvTeklaMaterials.SelectedNode.Text == "Create new material";
            btnApply.Enabled = isValid;
        }

        private void tvTeklaMaterials_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (tvImportedMaterials.SelectedNode == null)
            {
                btnApply.Enabled = false;
                return;
            }
            // This uses e.Node, the node just selected, and the same rule as the other handler.
            bool isValid = e.Node.Tag != null || e.Node.Text == "Create new material";
            btnApply.Enabled = isValid;
        }

        private void ImportMaterialSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The arrow button has already changed the entries held in the leaf Tags. This step
            // only spreads those values to other entries with the same name and type.
            if (DialogResult == DialogResult.OK)
            {
                foreach (var item in materialNodes)
                {
                    MaterialImport currentImport = (MaterialImport)item.Tag;
                    string importName = currentImport.Name;
                    AxisMaterialType importType = currentImport.MaterialTypeImport;

                    // The match uses the untrimmed Name and the import type, skips the first list
                    // entry and includes currentImport itself.
                    var importsToUpdate = materials.Skip(1).Where(material => material.Name == importName && material.MaterialTypeImport == importType);
                    foreach (MaterialImport import in importsToUpdate)
                    {
                        import.AssignedMaterial = currentImport.AssignedMaterial;
                        import.CreateMaterial = currentImport.CreateMaterial;
                        import.MatRecType = currentImport.MatRecType;
                    }
                }
            }
        }

        private void tvImportedMaterials_MouseMove(object sender, MouseEventArgs e)
        {
            TreeNode node = tvImportedMaterials.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                // toolTip1.Tag holds the node under the pointer at the previous move, so the tip
                // text changes only when the pointer reaches a different leaf.
                if (node.Tag != null && node != toolTip1.Tag)
                {
                    if (((MaterialImport)node.Tag).AssignedMaterial != null)
                    {
                        // An assigned leaf shows its catalog material's name; unassigned leaves,
                        // headings and empty space clear the tip.
                        string tipText = ((MaterialImport)node.Tag).AssignedMaterial.MaterialName;
                        toolTip1.SetToolTip(tvImportedMaterials, tipText);
                    }
                    else toolTip1.SetToolTip(tvImportedMaterials, "");
                }
                else if (node.Tag == null) toolTip1.SetToolTip(tvImportedMaterials, "");
            }
            else toolTip1.SetToolTip(tvImportedMaterials, "");
            toolTip1.Tag = node;
        }

        #endregion

        #region Designer
        private IContainer components;

        private Panel panel1;
        private Panel panel4;
        private Panel panel6;
        private TreeView tvTeklaMaterials;
        private Label lbTeklaMats;
        private Panel panel5;
        private Button btnApply;
        private Splitter splitter1;
        private Panel panel3;
        private TreeView tvImportedMaterials;
        private Label lbAxisMats;
        private Panel panel2;
        private Button button2;
        private Button button1;
        private ToolTip toolTip1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// button1 and button2 carry OK and Cancel as DialogResult, so clicking them closes the
        /// form with that result, which FormClosing checks. btnApply starts disabled until both
        /// trees have a valid selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.tvTeklaMaterials = new System.Windows.Forms.TreeView();
            this.lbTeklaMats = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.btnApply = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tvImportedMaterials = new System.Windows.Forms.TreeView();
            this.lbAxisMats = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(647, 624);
            this.panel1.TabIndex = 0;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel6);
            this.panel4.Controls.Add(this.panel5);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(315, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(332, 624);
            this.panel4.TabIndex = 2;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.tvTeklaMaterials);
            this.panel6.Controls.Add(this.lbTeklaMats);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel6.Location = new System.Drawing.Point(37, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(295, 624);
            this.panel6.TabIndex = 4;
            // 
            // tvTeklaMaterials
            // 
            this.tvTeklaMaterials.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tvTeklaMaterials.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tvTeklaMaterials.HideSelection = false;
            this.tvTeklaMaterials.Location = new System.Drawing.Point(0, 29);
            this.tvTeklaMaterials.Name = "tvTeklaMaterials";
            this.tvTeklaMaterials.Size = new System.Drawing.Size(295, 595);
            this.tvTeklaMaterials.TabIndex = 3;
            this.tvTeklaMaterials.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTeklaMaterials_AfterSelect);
            // 
            // lbTeklaMats
            // 
            this.lbTeklaMats.AutoSize = true;
            this.lbTeklaMats.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lbTeklaMats.Location = new System.Drawing.Point(6, 9);
            this.lbTeklaMats.Name = "lbTeklaMats";
            this.lbTeklaMats.Size = new System.Drawing.Size(108, 13);
            this.lbTeklaMats.TabIndex = 2;
            this.lbTeklaMats.Text = "Materials in Tekla";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btnApply);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(37, 624);
            this.panel5.TabIndex = 3;
            // 
            // btnApply
            // 
            this.btnApply.Enabled = false;
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApply.Image = global::TeklaApiDLL.Properties.Resources.Arrow;
            this.btnApply.Location = new System.Drawing.Point(2, 282);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(33, 61);
            this.btnApply.TabIndex = 1;
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(311, 0);
            this.splitter1.MinSize = 80;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 624);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.tvImportedMaterials);
            this.panel3.Controls.Add(this.lbAxisMats);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(311, 624);
            this.panel3.TabIndex = 0;
            // 
            // tvImportedMaterials
            // 
            this.tvImportedMaterials.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tvImportedMaterials.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tvImportedMaterials.HideSelection = false;
            this.tvImportedMaterials.Location = new System.Drawing.Point(0, 29);
            this.tvImportedMaterials.Name = "tvImportedMaterials";
            this.tvImportedMaterials.Size = new System.Drawing.Size(311, 595);
            this.tvImportedMaterials.TabIndex = 2;
            this.tvImportedMaterials.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvImportedMaterials_AfterSelect);
            this.tvImportedMaterials.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tvImportedMaterials_MouseMove);
            // 
            // lbAxisMats
            // 
            this.lbAxisMats.AutoSize = true;
            this.lbAxisMats.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lbAxisMats.Location = new System.Drawing.Point(12, 9);
            this.lbAxisMats.Name = "lbAxisMats";
            this.lbAxisMats.Size = new System.Drawing.Size(110, 13);
            this.lbAxisMats.TabIndex = 1;
            this.lbAxisMats.Text = "Imported materials";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.button2);
            this.panel2.Controls.Add(this.button1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 624);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(647, 40);
            this.panel2.TabIndex = 1;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button2.Location = new System.Drawing.Point(548, 8);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(89, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button1.Location = new System.Drawing.Point(452, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(89, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // ImportMaterialSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(647, 664);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ImportMaterialSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mapping imported materials to Tekla materials";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportMaterialSettings_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
