/*
 * Reads a binary structural model file and builds or updates Tekla Structures parts, analysis
 * supports, edge hinges and reinforcement from it. The constructor opens the file. ValidateFile
 * must run next, because PreRead consumes the header, quantities and workflow records and sets the
 * file version. Init then supplies the options and picks the analysis model, and Import reads the
 * remaining sections from the same stream position. Import splits composite profiles into part
 * profiles and imports catalog profiles and materials that are not there yet. It then either
 * inserts every element or, in update mode with a matching analysis model, pairs the file with
 * existing parts by workflow GUID and applies the user's accept or reject choices. The lists
 * filled by the Read methods are indexed by file position, and all model changes are committed
 * once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;

using T3D = Tekla.Structures.Geometry3d;
using TSC = Tekla.Structures.Catalogs;
using TSM = Tekla.Structures.Model;
using TSMU = Tekla.Structures.Model.UI;
using TSF = Tekla.Structures.Filtering;
using TSFC = Tekla.Structures.Filtering.Categories;
using TSA = Tekla.Structures.Analysis;

namespace TeklaApiDLL
{
    /// <summary>
    /// Holds the open file stream and every list read from it, so one instance serves one import.
    /// Dispose releases the stream.
    /// </summary>
    class ImportFromAxis : IDisposable
    {
        /// <summary>
        /// Filled by PreRead from the file header, so its values are available to callers once
        /// ValidateFile has run.
        /// </summary>
        public ProjectInfoImport ProjectInfo { get; private set; } = new ProjectInfoImport();
        /// <summary>
        /// Workflow records from PreRead. Each maps one GUID to the file positions of the members
        /// or domains that share it, and the element readers look them up.
        /// </summary>
        private List<WorkflowRec> workflowData = new List<WorkflowRec>();
        /// <summary>
        /// Index 0 holds a placeholder origin, so the k-th vertex read from the file sits at index
        /// k. Curves, edge hinges and supports are resolved against this list.
        /// </summary>
        private List<T3D.Point> vertices = new List<T3D.Point>();
        /// <summary>
        /// Same 1-based layout as vertices, with a unit segment along Z as the placeholder at index
        /// 0.
        /// </summary>
        private List<T3D.ICurve> lines = new List<T3D.ICurve>();
        private List<Level> levels = new List<Level>();
        /// <summary>
        /// Index 0 is an empty placeholder. Linear elements refer to entries by ProfileIndex, which
        /// Import rewrites when composite profiles are split.
        /// </summary>
        private List<ProfileImport> profiles = new List<ProfileImport>();
        /// <summary>
        /// Index 0 is a placeholder. CompareMaterial looks entries up by
        /// MaterialImport.MaterialIndex rather than by list position, so removing unused entries
        /// does not break that lookup.
        /// </summary>
        private List<MaterialImport> materials = new List<MaterialImport>();
        /// <summary>
        /// Only elements whose ImportableType is selected are kept. Reading filters them, and
        /// Import filters again after composite profiles are split.
        /// </summary>
        private List<LinearElementImport> linearElements = new List<LinearElementImport>();
        private List<RegionElementImport> regionElements = new List<RegionElementImport>();
        /// <summary>
        /// RemoveNotImportableElements empties this list when supports are not selected. In update
        /// mode its entries are matched to analysis nodes by vertex position.
        /// </summary>
        private List<SupportElementImport> supportElements = new List<SupportElementImport>();
        /// <summary>
        /// ReadEdgeHinges replaces this list when the file has that section; otherwise it stays
        /// empty and no edge is changed.
        /// </summary>
        private List<EdgeHingeImport> edgeHingeElements = new List<EdgeHingeImport>();
        /// <summary>
        /// Reinforcement records are kept only when reinforcement is importable.
        /// FillElementsWithUsefulReinforcementData turns them into per-element bar data.
        /// </summary>
        private List<ReinforcementImportFull> reinforcements = new List<ReinforcementImportFull>();

        /// <summary>
        /// Connection to the running model. Parts are deleted, inserted and modified through it and
        /// committed once at the end of Import.
        /// </summary>
        private TSM.Model model = new TSM.Model();
        /// <summary>
        /// Set by Import and used by NewProgress and ResetProgress to report percentages to the
        /// caller's worker.
        /// </summary>
        private BackgroundWorker importWorker;
        /// <summary>
        /// Total work units for the current phase. NewProgress divides by it, so each branch of
        /// Import sets it before any progress is reported.
        /// </summary>
        private int fullProgress;
        /// <summary>
        /// Units done so far in the current phase. ResetProgress sets it back to zero between the
        /// comparison and apply phases.
        /// </summary>
        private int currentProgress;

        private ImportOptions importOptions;
        private DefaultSupportParams supportParams;
        private List<Importable> importables;
        /// <summary>
        /// Point and size tolerance for every comparison. Init replaces this default with the value
        /// from the options, and the element readers receive it as well.
        /// </summary>
        private double editingTolerance = 0.01;

        private TSA.Analysis analysis = new TSA.Analysis();
        /// <summary>
        /// SelectAnalysisModel replaces this instance. In update mode its parts and nodes are the
        /// baseline the file is compared against.
        /// </summary>
        private TSA.AnalysisModel analModel = new TSA.AnalysisModel();
        /// <summary>
        /// True only when an analysis model with the requested name exists; the update comparison
        /// runs only then.
        /// </summary>
        private bool compareToAnalysisModel;
        /// <summary>
        /// Nodes with at least one non-free direction, gathered by GetSupportPoints in update mode.
        /// It is also passed to support insertion in the insert-all branch, where it is still
        /// empty.
        /// </summary>
        private List<TSA.AnalysisNode> currentSupports = new List<TSA.AnalysisNode>();

        /// <summary>
        /// Set by PreRead. A value of 4 or more allows a reinforcement section, and 6 or more
        /// allows edge hinges and byte-coded workflow element types.
        /// </summary>
        private int fileVersion;
        /// <summary>
        /// Read in PreRead right after the project info, which moves the stream past that block.
        /// </summary>
        private Quantities quantities;

        /// <summary>
        /// Opened in the constructor and shared by PreRead and Import, so Import continues from
        /// where PreRead stopped.
        /// </summary>
        private FileStream fs;
        private bool disposed;
        private string filename = "";
        /// <summary>
        /// Created in Init. Every MaterialImport read from the file receives it, and
        /// SaveMaterialPreferences adds assignments to it and saves it.
        /// </summary>
        private MaterialRecognitionData materialRecognitionData;

        /// <summary>
        /// Opens the file immediately for reading. FileShare.ReadWrite lets the open succeed while
        /// another process has the file open for writing. A missing file makes FileStream throw
        /// here.
        /// </summary>
        internal ImportFromAxis(string filename)
        {
            fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            this.filename = filename;
        }

        //INICIALIZALAS
        internal void Init(ImportOptions importOptions, DefaultSupportParams supportParams, List<Importable> importables)
        {
            // Must run before Import: the element readers filter by importables and use
            // editingTolerance, and Import relies on the analysis model chosen here.
            this.importOptions = importOptions;
            this.supportParams = supportParams;
            this.importables = importables;
            // Loaded before any material is read, because ReadMaterials passes it to every
            // MaterialImport.
            materialRecognitionData = new MaterialRecognitionData(Constants.GetMaterialRecognitionFilePath());
            // Whether update comparison is possible is decided here, before Import starts, from
            // the model name in the options.
            compareToAnalysisModel = SelectAnalysisModel(importOptions.analysisModelName);
            editingTolerance = importOptions.editingTolerance;
        }

        /// <summary>
        /// Walks the analysis models until one's name matches. MoveNext is evaluated before the
        /// found flag, so after a match the enumerator advances once more, but the loop exits
        /// without reading Current and analModel keeps the match. With no match, analModel holds
        /// the last model enumerated (or its initial instance if there are none) and false is
        /// returned, which turns update comparison off.
        /// </summary>
        private bool SelectAnalysisModel(string analysisModelName)
        {
            TSA.AnalysisObjectEnumerator analModelEnumerator = analysis.GetAnalysisObjectSelector().GetAnalysisModels();
            bool modelFound = false;

            while (analModelEnumerator.MoveNext() && !modelFound)
            {
                analModel = analModelEnumerator.Current as TSA.AnalysisModel;
                if (analModel.AnalysisModelName == analysisModelName)
                {
                    modelFound = true;
                }

            }
            if (modelFound)
            {
                // Select is called only on the matched model; an unmatched analModel is left
                // unselected.
                analModel.Select();
            }
            return modelFound;
        }

        /// <summary>
        /// Ensures each workflow GUID belongs to at most one part before the comparison. Parts are
        /// visited in selector order. The first part with a given GUID keeps it. Each later part
        /// with the same GUID gets a new random GUID and its own Tekla GUID as the original GUID,
        /// so it no longer pairs with any file element. Parts without the user property are
        /// skipped.
        /// </summary>
        private void OverwriteDuplicateWorkflowGuids()
        {
            HashSet<string> modelGuids = new HashSet<string>();

            TSM.ModelObjectEnumerator modelSelector = model.GetModelObjectSelector().GetObjectsByFilter(new TSF.BinaryFilterExpression(new TSFC.ObjectFilterExpressions.Type(), TSF.NumericOperatorType.IS_EQUAL, new TSF.NumericConstantFilterExpression(Tekla.Structures.TeklaStructuresDatabaseTypeEnum.PART)));
            while (modelSelector.MoveNext())

            {
                TSM.Part part = modelSelector.Current as TSM.Part;
                string guid = "";
                if (part.GetUserProperty(Constants.WorkflowGuidName, ref guid))
                {
                    if (!modelGuids.Add(guid))
                    {
                        part.SetUserProperty(Constants.WorkflowGuidName, System.Guid.NewGuid().ToString());
                        part.SetUserProperty(Constants.OriginalGuidName, part.Identifier.GUID.ToString());
                        // Modify stores both user properties on the part; they are committed
                        // together with everything else at the end of Import.
                        part.Modify();
                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct material indexes referenced by linear and region elements, in
        /// first-seen order. Supports and reinforcement are not counted.
        /// </summary>
        private List<int> GetUsedMaterialIndexes()
        {
            List<int> usedMaterialIndexes = new List<int>();

            foreach (var elem in linearElements)
            {
                if (!usedMaterialIndexes.Contains(elem.MaterialIndex))
                {
                    usedMaterialIndexes.Add(elem.MaterialIndex);
                }
            }

            foreach (var elem in regionElements)
            {
                if (!usedMaterialIndexes.Contains(elem.MaterialIndex))
                {
                    usedMaterialIndexes.Add(elem.MaterialIndex);
                }
            }

            return usedMaterialIndexes;
        }

        /// <summary>
        /// Removes materials that no element references. It walks backward so removals don't shift
        /// entries that are still to be checked. The loop stops at index 1, so the placeholder at
        /// index 0 always stays.
        /// </summary>
        private void RemoveUnusedMaterials()
        {
            List<int> usedMaterialIndexes = GetUsedMaterialIndexes();

            for (int i = materials.Count - 1; i > 0; i--)
            {
                if (!usedMaterialIndexes.Contains(materials[i].MaterialIndex))
                {
                    materials.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Records each material that has both a recognized source material and a user assignment,
        /// once per Name. A later material with the same Name is ignored, even if it was assigned
        /// differently. The file is saved after the loop even when nothing was added.
        /// </summary>
        private void SaveMaterialPreferences()
        {
            HashSet<string> importedMaterials = new HashSet<string>();

            foreach (var axisMaterial in materials)
            {
                var axisMat = axisMaterial.GetAxisMaterial();
                if (axisMat != null && axisMaterial.AssignedMaterial != null)
                {
                    if (importedMaterials.Add(axisMaterial.Name))
                    {
                        materialRecognitionData.AddData(new MaterialRecognition(axisMaterial.AssignedMaterial.MaterialName, axisMat, axisMaterial.MatRecType));
                    }
                }
            }
            materialRecognitionData.SaveData();
        }

        /// <summary>
        /// Reads the rest of the file and carries out the import, so ValidateFile and Init must
        /// have run first. The only return value is true; errors surface as exceptions.
        /// </summary>
        internal bool Import(BackgroundWorker importWorker)
        {
            this.importWorker = importWorker;
            #region dictionaries for inserting
            // In overwrite mode every part in the model is deleted before the file is read, so the
            // import starts with no existing parts.
            if (importOptions.modelHandling == ModelHandling.Overwrite)
            {
                var modelSelector = model.GetModelObjectSelector().GetAllObjects();

                while (modelSelector.MoveNext())
                {
                    var obj = modelSelector.Current;

                    if (obj is TSM.Part)
                    {
                        obj.Delete();
                    }
                }
            }

            // Runs after any deletion, so in overwrite mode it finds nothing. In update mode it
            // leaves each GUID on a single part for the later comparison.
            OverwriteDuplicateWorkflowGuids();

            // Disposing the BinaryReader also closes fs, so Import can run only once per instance.
            // The section order must match the file layout, and each reader relies on lists filled
            // earlier: curves need vertices, and elements need vertices and profiles.
            using (BinaryReader br = new BinaryReader(fs, System.Text.Encoding.Unicode))
            {
                ReadVertices(br);
                ReadLines(br);
                ReadLevels(br);
                ReadSections(br);
                ReadMaterials(br);

                ReadStructuralElements(br);
                ReadRegions(br);
                ReadSupports(br);
                // Older files end after the supports. The position check also lets a newer file
                // leave out an optional section.
                if (fileVersion >= 4)
                {
                    if (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        ReadReinforcement(br);
                    }
                }
                if(fileVersion >= 6)
                {
                    if (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        ReadEdgeHinges(br);
                    }
                }
            }

            // Reinforcement is attached to elements here, before composite profiles are split and
            // before non-importable elements are removed again.
            FillElementsWithUsefulReinforcementData();
            // The folder must exist before InsertProfiles and InsertMaterials write their files
            // into it.
            CreateTempDir();
            foreach (var item in linearElements)
            {
                // Runs while every ProfileIndex still points at the profile's file position,
                // before any splitting changes the list.
                item.ChangeIfTapered(profiles);
            }

            #region Nyilt profilok

            // Profile types that are split into part profiles. Each element using one is replaced
            // by one copy per part profile.
            var nyiltProfilok = new List<ProfileType> { ProfileType.KiekeltI, ProfileType.L2, ProfileType.U2_Opened, ProfileType.I2,
                ProfileType.U2_Closed, ProfileType.L4, ProfileType.Kereszt, ProfileType.KiekeltI2, ProfileType.KiekeltI2, ProfileType.I2X, ProfileType.SFB};

            // Positions in profiles of the composite profiles to delete later. Every position is
            // added first and taken off again in the default case.
            List<int> nyiltProfilokIndexei = new List<int>();
            // Holds position plus one, so actualIndex - 1 is the current item's position, starting
            // with the placeholder at 0.
            int actualIndex = 1;
            List<ProfileImport> nyiltProfilokToAdd = new List<ProfileImport>();
            // New part profiles are appended after the existing list, so a part profile's final
            // position is profiles.Count plus its position in nyiltProfilokToAdd, minus one after
            // adding. Example with four profiles: an L2 at position 2 gets part profiles at 4 and
            // 5, and its partProfileIndexes becomes [4, 5].
            foreach (var item in profiles)
            {
                nyiltProfilokIndexei.Add(actualIndex - 1);
                switch (item.ProfileType)
                {
                    case ProfileType.KiekeltI:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.I, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.Teglalap, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.L2:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.L, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.L, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.U2_Opened:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.U, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.U, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.I2:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.I, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.I, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.U2_Closed:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.U, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.U, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.L4:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.L, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.L, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.L, 3));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.L, 4));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.Kereszt:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.Teglalap, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.Teglalap, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.KiekeltI2:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.I, 3));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.Teglalap, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.Teglalap, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.I2X:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.I, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.I, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    case ProfileType.SFB:
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.I, 1));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        nyiltProfilokToAdd.Add(new ProfileImport(item, ProfileType.Teglalap, 2));
                        item.partProfileIndexes.Add(profiles.Count + nyiltProfilokToAdd.Count - 1);
                        break;
                    default:
                        // Not a composite type, so its position is taken back off the deletion
                        // list.
                        nyiltProfilokIndexei.RemoveAt(nyiltProfilokIndexei.Count - 1);
                        break;
                }
                actualIndex++;
            }
            // Appended only after the loop, so profiles.Count stayed fixed while the part indexes
            // were computed.
            profiles.AddRange(nyiltProfilokToAdd);

            // Positions of elements that use a composite profile. Their copies are appended, and
            // then the originals are removed.
            var nyiltElemekIndexei = new List<int>();
            var nyiltElemekToAdd = new List<LinearElementImport>();
            var actualElemIndex = 0;
            foreach (var item in linearElements)
            {
                // ProfileIndex still points at the original composite profile here, because
                // composite profiles are only deleted further down.
                if (nyiltProfilok.Contains(profiles[item.ProfileIndex].ProfileType))
                {
                    nyiltElemekIndexei.Add(actualElemIndex);
                    var partProfileCount = profiles[item.ProfileIndex].partProfileIndexes.Count;
                    for (int i = 0; i < partProfileCount; i++)
                    {
                        // Each copy is pointed at one part profile of the composite, so one
                        // element becomes as many elements as the composite has parts.
                        var el = item.Copy<LinearElementImport>();
                        el.ProfileIndex = profiles[item.ProfileIndex].partProfileIndexes[i];
                        nyiltElemekToAdd.Add(el);
                    }
                }
                actualElemIndex++;
            }
            linearElements.AddRange(nyiltElemekToAdd);
            // Copies were appended after the originals, so the recorded positions still name the
            // originals. Removing from the end keeps the lower positions valid.
            for (int i = linearElements.Count - 1; i >= 0; i--)
            {
                if (nyiltElemekIndexei.Contains(i))
                {
                    linearElements.RemoveAt(i);
                }
            }

            // Removes composite profiles from the end. The loop stops at 1, so the placeholder at
            // 0 is never a candidate.
            for (int i = profiles.Count - 1; i > 0; i--)
            {
                if (nyiltProfilokIndexei.Contains(i))
                {
                    profiles.RemoveAt(i);
                }
            }

            // Shifts each ProfileIndex down by the number of removed profiles that lay before it.
            // Example: profiles 0 (placeholder), 1, 2 = L2, 3, with part profiles at 4 and 5.
            // After position 2 is removed, an index of 4 becomes 4 - 1 = 3, 5 becomes 4, and 1
            // stays 1.
            foreach (var item in linearElements)
            {
                item.ProfileIndex -= nyiltProfilokIndexei.Count(x => x < item.ProfileIndex);
            }

            #endregion
            // Runs again after splitting because the copies are new list entries. It also drops
            // every support when supports are not selected.
            RemoveNotImportableElements();
            // Runs before the material dialog, so the dialog lists only materials that are in use.
            RemoveUnusedMaterials();
            // Profiles reach the catalog before any element is inserted or its profile compared.
            InsertProfiles();

            var materialSettings = new ImportMaterialSettings(materials);
            materialSettings.FillLists();
            // Blocks until the dialog closes. InsertMaterials and SaveMaterialPreferences then
            // work on the same material list the dialog was given.
            materialSettings.ShowDialog();

            InsertMaterials();
            SaveMaterialPreferences();
            // Update comparison runs only when the named analysis model exists and update mode is
            // chosen. Otherwise every element is inserted as new.
            if (compareToAnalysisModel && importOptions.modelHandling == ModelHandling.Update)
            {
                GetSupportPoints();
                // Each analysis part counts 4 units, matching what CreateModelParts reports, plus
                // one unit per file element.
                fullProgress = analModel.AnalysisParts.GetSize() * 4 + linearElements.Count + regionElements.Count;

                var modelParts = CreateModelParts();
                var elementsToProcess = new List<ElementImport>(linearElements.Count + regionElements.Count);
                elementsToProcess.AddRange(linearElements.Cast<ElementImport>().ToList());
                elementsToProcess.AddRange(regionElements.Cast<ElementImport>().ToList());
                // Maps each workflow GUID to the file elements sharing it, plus a claimed flag.
                // The flag stays false until ProcessElementsWorkflow pairs a model part with that
                // GUID.
                var collectedWorkflowGuids = new Dictionary<string, System.Tuple<List<ElementImport>, bool>>();
                foreach (var item in elementsToProcess)
                {
                    // Elements with the same GUID are grouped in list order: linear elements
                    // first, then regions.
                    if (collectedWorkflowGuids.ContainsKey(item.WorkflowGuid))
                    {
                        var list = collectedWorkflowGuids[item.WorkflowGuid].Item1;
                        list.Add(item);
                        collectedWorkflowGuids[item.WorkflowGuid] = new System.Tuple<List<ElementImport>, bool>(list, false);
                    }
                    else
                    {
                        collectedWorkflowGuids[item.WorkflowGuid] = new System.Tuple<List<ElementImport>, bool>(new List<ElementImport> { item }, false);
                    }
                }

                // Sets each model part's workflow type and marks claimed GUIDs. The flags decide
                // which elements are treated as new below.
                ProcessElementsWorkflow(elementsToProcess, modelParts, collectedWorkflowGuids);

                // Only Modified, Unchanged and New are collected for supports; the results dialog
                // receives this map.
                var supportWorkflow = new Dictionary<WorkflowType, List<System.Tuple<SupportElementImport, TSA.AnalysisNode>>>()
                {
                    {WorkflowType.Modified, new List<System.Tuple<SupportElementImport, TSA.AnalysisNode>>() },
                    {WorkflowType.Unchanged, new List<System.Tuple<SupportElementImport, TSA.AnalysisNode>>() },
                    {WorkflowType.New, new List<System.Tuple<SupportElementImport, TSA.AnalysisNode>>() },
                };
                for (int i = 0; i < supportElements.Count; i++)
                {
                    bool supportModified = false;
                    // Nodes are matched to a support's vertex within a fixed 0.01 rather than
                    // editingTolerance. A support with no matching node is classified as New.
                    var node = currentSupports.Find(x => x.Position.CloseEnough(vertices[supportElements[i].VertexIndex], 0.01));
                    if (node != null)
                    {
                        // Any one direction that disagrees marks the support as modified: a free
                        // node direction with a nonzero stiffness, a rigid one with a stiffness of
                        // at most 1e+8, or a spring whose scaled value differs.
                        for (int j = 0; j < node.Support.Support.Length; j++)
                        {
                            switch (node.Support.Support[j])
                            {
                                case TSA.AnalysisSupport.SupportEnum.FREE:
                                    if (!supportElements[i].TamaszMerevsegek[j].CloseEnough(0))
                                    {
                                        supportModified = true;
                                    }
                                    break;
                                case TSA.AnalysisSupport.SupportEnum.RIGID:
                                    if (supportElements[i].TamaszMerevsegek[j] <= 1e+8)
                                    {
                                        supportModified = true;
                                    }
                                    break;
                                case TSA.AnalysisSupport.SupportEnum.SPRING:
                                    // The model keeps the spring scaled by 1000, as it is written
                                    // below.
                                    if (!(supportElements[i].TamaszMerevsegek[j] * 1000).CloseEnough(node.Support.Spring[j]))
                                    {
                                        supportModified = true;
                                    }
                                    break;
                            }
                        }
                        if (supportModified)
                        {
                            supportWorkflow[WorkflowType.Modified].Add(new System.Tuple<SupportElementImport, TSA.AnalysisNode>(supportElements[i], node));
                        }
                        else
                        {
                            supportWorkflow[WorkflowType.Unchanged].Add(new System.Tuple<SupportElementImport, TSA.AnalysisNode>(supportElements[i], node));
                        }
                    }
                    else
                    {
                        supportWorkflow[WorkflowType.New].Add(new System.Tuple<SupportElementImport, TSA.AnalysisNode>(supportElements[i], null));
                    }
                }

                // Groups model part indexes by workflow type for the results dialog.
                var classified = new Dictionary<WorkflowType, List<System.Tuple<int, Importable>>>();
                ClassifyElements(modelParts, classified);

                // Elements whose GUID no model part claimed are shown as new and inserted by
                // DoWorkflow.
                var unclassifieds = new List<ElementImport>();
                foreach (var item in collectedWorkflowGuids)
                {
                    if (!item.Value.Item2)
                    {
                        unclassifieds.AddRange(item.Value.Item1);
                    }
                }
                var workflowResult = new WorkflowResults(classified, unclassifieds, modelParts, supportWorkflow);
                // The dialog collects the user's handling per importable type and change type.
                // DoWorkflow and the support update below read it from HandleWorkflow.
                workflowResult.ShowDialog();

                // The comparison phase is over, so progress restarts for the apply phase with one
                // unit per model part and one per new element.
                ResetProgress();
                fullProgress = modelParts.Count + unclassifieds.Count;

                // Applies the chosen handling to every model part, then inserts the unclaimed
                // elements.
                DoWorkflow(modelParts, unclassifieds, workflowResult.HandleWorkflow);
                // Edge hinges are written onto the analysis areas of every model part by matching
                // each area edge to a hinge curve, in either direction.
                foreach (var modelPart in modelParts)
                {
                    foreach (var anPart in modelPart.AnalysisParts)
                    {
                        if (anPart.AnalysisArea != null)
                        {
                            var edges = anPart.AnalysisArea.Area.Edges;
                            // The outer contour and hole positions are joined into one list in the
                            // same order as the edges. Edge i runs from points[i] to ends[i], the
                            // next point of its own loop (the last one wraps to the loop's first).
                            var points = anPart.AnalysisArea.Area.Positions.Select(x => x.Node.Position).ToList();
                            // Example: for a loop of A, B, C the points are A, B, C and the ends
                            // are B, C, A, so the edges pair as A-B, B-C and C-A.
                            var ends = points.Skip(1).Concat(points.Take(1)).ToList();
                            foreach (var item in anPart.AnalysisArea.AreaHoles)
                            {
                                // Hole edges, points and ends are appended in the same order, so
                                // index i stays aligned across all three lists.
                                edges.AddRange(item.Edges);
                                var holePoints = item.Positions.Select(x => x.Node.Position).ToList();
                                points.AddRange(holePoints);
                                ends.AddRange(holePoints.Skip(1).Concat(holePoints.Take(1)));
                            }
                            for (int i = 0; i < edges.Count; i++)
                            {
                                var edgeStartPoint = points[i];
                                var edgeEndPoint = ends[i];
                                // Matching uses a fixed 0.01 tolerance, and the first hinge in
                                // file order that fits is used.
                                var hinge = edgeHingeElements.Find(x => ((x.curve.StartPoint.CloseEnough(edgeStartPoint, 0.01) && x.curve.EndPoint.CloseEnough(edgeEndPoint, 0.01)) || (x.curve.StartPoint.CloseEnough(edgeEndPoint, 0.01) && x.curve.EndPoint.CloseEnough(edgeStartPoint, 0.01))));
                                if (hinge != null)
                                {
                                    for (int j = 0; j < 6; j++)
                                    {
                                        // Each of the six hinge components is mapped as follows:
                                        // stiffness 0 becomes FREE, 1e+8 or more becomes FIX, and
                                        // anything in between becomes ELASTIC_CONNECTION. The raw
                                        // value is always stored as the spring.
                                        if (hinge.MerevsegErtekek[j].CloseEnough(0))
                                        {
                                            edges[i].Connectivity.Connectivity[j] = TSA.AnalysisConnectivity.ConnectivityEnum.FREE;
                                        }
                                        else if (hinge.MerevsegErtekek[j] >= 1e+8)
                                        {
                                            edges[i].Connectivity.Connectivity[j] = TSA.AnalysisConnectivity.ConnectivityEnum.FIX;
                                        }
                                        else
                                        {
                                            edges[i].Connectivity.Connectivity[j] = TSA.AnalysisConnectivity.ConnectivityEnum.ELASTIC_CONNECTION;
                                        }
                                        edges[i].Connectivity.Spring[j] = hinge.MerevsegErtekek[j];
                                    }
                                    // The edge and its analysis part are modified only when a
                                    // hinge matched, so unmatched edges keep their connectivity.
                                    edges[i].Modify();
                                    anPart.AnalysisPart.Modify();
                                }
                            }
                        }
                    }
                }
                foreach (var support in supportElements)
                {
                    // Supports are only rewritten when the user accepted the changed spring
                    // characteristics. The outer loop repeats the same full node pass once per
                    // support element.
                    if (workflowResult.HandleWorkflow.modified[Importable.Supports][ChangeType.SpringCharacteristics] == HandleModified.Accept)
                    {
                        var nodes = analModel.AnalysisNodes;
                        nodes.Reset();
                        while (nodes.MoveNext())
                        {
                            var node = nodes.Current as TSA.AnalysisNode;
                            // Nodes without a support at the same position within 0.01 are left
                            // untouched.
                            var supElem = supportElements.Find(x => vertices[x.VertexIndex].CloseEnough(node.Position, 0.01));
                            if (supElem != null)
                            {
                                // The node is flagged as a user support before its six conditions
                                // are written.
                                node.IsUserSupport = true;
                                for (int i = 0; i < node.Support.Support.Length; i++)
                                {
                                    // Example: a stiffness of 5000 becomes SPRING with 5000 * 1000
                                    // = 5000000; 0 becomes FREE and 2e+8 becomes RIGID, both with
                                    // spring 0.
                                    if (supElem.TamaszMerevsegek[i].CloseEnough(0))
                                    {
                                        node.Support.Support[i] = TSA.AnalysisSupport.SupportEnum.FREE;
                                        node.Support.Spring[i] = 0;
                                    }
                                    else if (supElem.TamaszMerevsegek[i] >= 1e+8)
                                    {
                                        node.Support.Support[i] = TSA.AnalysisSupport.SupportEnum.RIGID;
                                        node.Support.Spring[i] = 0;
                                    }
                                    else
                                    {
                                        node.Support.Support[i] = TSA.AnalysisSupport.SupportEnum.SPRING;
                                        node.Support.Spring[i] = supElem.TamaszMerevsegek[i] * 1000;
                                    }
                                }
                                // The support directions are set in global axes: the origin, with
                                // X and Y along the model axes.
                                node.CoordinateSystem = new T3D.CoordinateSystem(new T3D.Point(0, 0, 0), new T3D.Vector(1, 0, 0), new T3D.Vector(0, 1, 0));
                                node.Modify();
                            }
                        }
                    }
                }
            }
            else
            {
                // Each element counts twice, once for its insertion here and once in
                // InsertWorkflowGuids, plus one unit per support.
                fullProgress = (linearElements.Count + regionElements.Count) * 2 + supportElements.Count;

                foreach (var item in linearElements)
                {
                    // Insert is given the material and profile lists, so both must have their
                    // final layout before this point.
                    item.Insert(materials, profiles);
                    NewProgress(1);
                }
                foreach (var item in regionElements)
                {
                    item.Insert(materials, profiles);
                    NewProgress(1);
                }
                foreach (var item in supportElements)
                {
                    // GetSupportPoints is not run in this branch, so currentSupports is still
                    // empty when it is passed in.
                    item.Insert(vertices, lines, supportParams, currentSupports);
                    NewProgress(1);
                }
            }
            // Writes GUIDs to the parts inserted in either branch, which is how
            // ProcessElementsWorkflow pairs parts with file elements in a later update import.
            InsertWorkflowGuids();

            // Commits every deletion, insertion and modification made during the import in one
            // call.
            model.CommitChanges();

            // Optional, and done after the commit, so every inserted part is inside the box.
            if (importOptions.fitWorkArea)
            {
                FitWorkArea();
            }
            return true;
            #endregion
        }

        /// <summary>
        /// Applies the user's choices to each classified model part, then inserts each new element.
        /// Unchanged parts only get their bar end releases refreshed, and deleted parts are
        /// removed. Missing and ambiguous parts follow the choice made for their importable type.
        /// Modified parts are either rebuilt from the file elements or edited in place. Each model
        /// part and each new element reports one progress unit.
        /// </summary>
        private void DoWorkflow(List<ModelPart> modelParts, List<ElementImport> newElements, HandleWorkflow handleWorkflow)
        {
            foreach (var modelPart in modelParts)
            {
                switch (modelPart.WorkflowType)
                {
                    case WorkflowType.Unchanged:
                        ChangeBarEndReleases(modelPart);
                        break;
                    case WorkflowType.Deleted:
                        // Deleted means the part's GUID has no element in the file.
                        modelPart.Part.Delete();
                        break;
                    case WorkflowType.Missing:
                        // Missing parts have no workflow GUID; the user decides per importable
                        // type whether to keep or remove them.
                        switch (handleWorkflow.missing[modelPart.ImportableType])
                        {
                            case HandleMissing.Keep:
                                break;
                            case HandleMissing.Remove:
                                modelPart.Part.Delete();
                                break;
                        }
                        break;
                    case WorkflowType.Ambiguous:
                        switch (handleWorkflow.ambiguous[modelPart.ImportableType])
                        {
                            // ImportNew deletes the part and inserts every related file element in
                            // its place. Any other choice keeps the part and refreshes only its
                            // releases.
                            case HandleAmbiguous.ImportNew:
                                modelPart.Part.Delete();
                                foreach (var part in modelPart.RelatedElements)
                                {
                                    part.Insert(materials, profiles);
                                }
                                break;
                            default:
                                ChangeBarEndReleases(modelPart);
                                break;
                        }
                        break;
                    case WorkflowType.Modified:
                        // Curved beams report a nonzero RADIUS. Such beams, polybeams and parts
                        // tied to several file elements are rebuilt rather than edited.
                        double radius = 0;
                        if (modelPart.Part is TSM.Beam)
                        {
                            modelPart.Part.GetReportProperty("RADIUS", ref radius);
                        }
                        if (modelPart.Part is TSM.PolyBeam ||
                            (modelPart.Part is TSM.Beam && !radius.CloseEnough(0)) ||
                            modelPart.RelatedElements.Count > 1)
                        {
                            // The change types the user rejected for this importable type are
                            // passed to Insert together with the old part. The old part is deleted
                            // only after every new part is inserted, so it is still in the model
                            // during Insert.
                            var rejectedChanges = modelPart.ChangeTypes.FindAll(x => handleWorkflow.modified[modelPart.ImportableType][x] == HandleModified.Reject);
                            foreach (var part in modelPart.RelatedElements)
                            {
                                part.Insert(materials, profiles, modelPart.Part, rejectedChanges);
                            }
                            modelPart.Part.Delete();
                        }
                        else
                        {
                            // In-place path: releases first, then the profile-related adjustment
                            // on the file element, then each accepted change.
                            ChangeBarEndReleases(modelPart);
                            // With an accepted profile change, FixCurveEndPoints gets the new
                            // profile's type. Otherwise ApplyProfileExc gets the catalog type of
                            // the old part's current profile.
                            if (modelPart.RelatedElements[0] is LinearElementImport &&
                                    modelPart.ChangeTypes.Contains(ChangeType.Profile) &&
                                    handleWorkflow.modified[modelPart.ImportableType][ChangeType.Profile] == HandleModified.Accept)
                            {
                                var profInd = (modelPart.RelatedElements[0] as LinearElementImport).ProfileIndex;
                                (modelPart.RelatedElements[0] as LinearElementImport).FixCurveEndPoints(profiles[profInd].ProfileItemType, profiles);
                            }
                            else if (modelPart.RelatedElements[0] is LinearElementImport)
                            {
                                TSC.ProfileItem.ProfileItemTypeEnum oldProfType = Utils.GetProfile(modelPart.Part.Profile.ProfileString).ProfileItemType;
                                (modelPart.RelatedElements[0] as LinearElementImport).ApplyProfileExc(oldProfType, profiles);
                            }
                            // Only accepted changes are applied, each dispatched by importable
                            // type. Types other than columns, beams, other, slabs and plates, and
                            // walls get no edit.
                            foreach (var change in modelPart.ChangeTypes)
                            {
                                if (handleWorkflow.modified[modelPart.ImportableType][change] == HandleModified.Accept)
                                {
                                    if (modelPart.ImportableType == Importable.Columns || modelPart.ImportableType == Importable.Beams || modelPart.ImportableType == Importable.Other)
                                    {
                                        ChangeLinearElement(modelPart, change);

                                    }
                                    else if (modelPart.ImportableType == Importable.SlabsAndPlates)
                                    {
                                        ChangeContourPlate(modelPart, change);
                                    }
                                    else if (modelPart.ImportableType == Importable.Walls)
                                    {
                                        ChangeWall(modelPart, change);
                                    }
                                }
                            }
                        }
                        break;
                }
                NewProgress(1);
            }
            foreach (var item in newElements)
            {
                item.Insert(materials, profiles);
                NewProgress(1);
            }
        }

        /// <summary>
        /// Copies the file element's six start and six end release types and stiffnesses onto the
        /// analysis bar. This applies only to a single linear element on a single bar analysis
        /// part; other cases are left alone. Stiffness is scaled by 1000, so 2.5 becomes 2500.
        /// </summary>
        private void ChangeBarEndReleases(ModelPart modelPart)
        {
            if (modelPart.RelatedElements.Count == 1 &&
                modelPart.AnalysisParts.Count == 1 &&
                modelPart.AnalysisParts[0].AnalysisBar != null &&
                modelPart.RelatedElements[0] is LinearElementImport)
            {
                {
                    for (int i = 0; i < 6; i++)
                    {
                        modelPart.AnalysisParts[0].AnalysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Connectivity[i] =
                            Utils.CsukloTipToConnectivityEnum((modelPart.RelatedElements[0] as LinearElementImport).StartRelease.Tipusok[i]);
                        modelPart.AnalysisParts[0].AnalysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Connectivity[i] =
                            Utils.CsukloTipToConnectivityEnum((modelPart.RelatedElements[0] as LinearElementImport).EndRelease.Tipusok[i]);
                        modelPart.AnalysisParts[0].AnalysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Spring[i] =
                            (modelPart.RelatedElements[0] as LinearElementImport).StartRelease.Merevsegek[i] * 1000;
                        modelPart.AnalysisParts[0].AnalysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Spring[i] =
                            (modelPart.RelatedElements[0] as LinearElementImport).EndRelease.Merevsegek[i] * 1000;
                    }
                    modelPart.AnalysisParts[0].AnalysisPart.Modify();
                }
            }
        }

        /// <summary>
        /// Dispatch for slabs and plates. A profile change does nothing here, and a missing part is
        /// skipped.
        /// </summary>
        private void ChangeContourPlate(ModelPart element, ChangeType change)
        {
            if (element.Part != null)
            {
                switch (change)
                {
                    case ChangeType.Geometry:
                        ChangeContourPlateGeometry(element);
                        break;
                    case ChangeType.Thickness:
                        ChangeContourPlateThickness(element);
                        break;
                    case ChangeType.Material:
                        ChangeMaterial(element);
                        break;
                    case ChangeType.Profile:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Dispatch for beams, columns and other linear parts. A thickness change does nothing
        /// here.
        /// </summary>
        private void ChangeLinearElement(ModelPart element, ChangeType change)
        {
            if (element.Part != null)
            {
                switch (change)
                {
                    case ChangeType.Geometry:
                        ChangeLinearElementGeometry(element);
                        break;
                    case ChangeType.Thickness:
                        break;
                    case ChangeType.Material:
                        ChangeMaterial(element);
                        break;
                    case ChangeType.Profile:
                        ChangeLinearElementProfile(element);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Dispatch for walls, which are beams with a height*thickness profile. A profile change
        /// does nothing here.
        /// </summary>
        private void ChangeWall(ModelPart element, ChangeType change)
        {
            if (element.Part != null)
            {
                switch (change)
                {
                    case ChangeType.Geometry:
                        ChangeWallGeometry(element);
                        break;
                    case ChangeType.Thickness:
                        ChangeWallThickness(element);
                        break;
                    case ChangeType.Material:
                        ChangeMaterial(element);
                        break;
                    case ChangeType.Profile:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Moves the wall to the new axis and height. Existing cuts are deleted first, and new hole
        /// cuts are inserted after Modify, so the holes are built against the updated wall. The
        /// text after '*' is kept as the thickness: 3000*250 with a new height of 3200 becomes
        /// 3200*250 before formatting. Position resets to front depth, middle plane and top
        /// rotation, all with zero offsets.
        /// </summary>
        private static void ChangeWallGeometry(ModelPart element)
        {
            var wall = element.Part as TSM.Beam;
            var newElement = element.RelatedElements[0] as RegionElementImport;
            DeleteCuts(wall);

            wall.StartPoint = newElement.WallAxis.StartPoint;
            wall.EndPoint = newElement.WallAxis.EndPoint;
            wall.Profile.ProfileString = Utils.FormatRegionProfileString(newElement.Height.ToString() + "*" + wall.Profile.ProfileString.Split('*')[1]);

            wall.Position.Depth = TSM.Position.DepthEnum.FRONT;
            wall.Position.DepthOffset = 0;
            wall.Position.Plane = TSM.Position.PlaneEnum.MIDDLE;
            wall.Position.PlaneOffset = 0;
            wall.Position.Rotation = TSM.Position.RotationEnum.TOP;
            wall.Position.RotationOffset = 0;

            wall.Modify();
            InsertCuts(GetHoleContours(newElement, wall), wall);
        }

        /// <summary>
        /// Replaces the thickness after '*'. The old thickness comes from the first analysis part's
        /// area. When the wall is not on its middle plane, PlaneOffset is moved by half the change:
        /// 300 to 200 adds 50, and 200 to 300 subtracts 50. Contour plates used as boolean
        /// operatives get the same change.
        /// </summary>
        private static void ChangeWallThickness(ModelPart element)
        {
            var wall = element.Part as TSM.Beam;
            var newElement = element.RelatedElements[0] as RegionElementImport;
            var prevThickness = element.AnalysisParts[0].AnalysisArea.Thickness;
            var newThickness = newElement.Thickness;
            wall.Profile.ProfileString = Utils.FormatRegionProfileString(wall.Profile.ProfileString.Split('*')[0] + "*" + newThickness.ToString());

            if (wall.Position.Plane != TSM.Position.PlaneEnum.MIDDLE)
            {
                var offset = (prevThickness - newThickness)/2;
                wall.Position.PlaneOffset += offset;
            }

            var booleans = wall.GetBooleans();
            while (booleans.MoveNext() && booleans.Current is TSM.BooleanPart)
            {
                TSM.Part op = (booleans.Current as TSM.BooleanPart).OperativePart;
                if (op is TSM.ContourPlate)
                {
                    ChangeThicknessOfContourPlate(op as TSM.ContourPlate, newThickness, prevThickness);
                    (op as TSM.ContourPlate).Modify();
                }
            }

            wall.Modify();
        }

        /// <summary>
        /// Sets a PL profile with the new thickness. Unless the plate sits at middle depth,
        /// DepthOffset moves by half the change, as for its parent. The caller runs Modify.
        /// </summary>
        private static void ChangeThicknessOfContourPlate(TSM.ContourPlate slab, double thickness, double oldThickness)
        {
            slab.Profile.ProfileString = Utils.FormatRegionProfileString("PL" + thickness.ToString());
            if (slab.Position.Depth != TSM.Position.DepthEnum.MIDDLE)
            {
                var offset = (oldThickness - thickness) / 2;
                slab.Position.DepthOffset += offset;
            }
        }

        /// <summary>
        /// The material string comes from the first related file element, resolved through the
        /// material list.
        /// </summary>
        private void ChangeMaterial(ModelPart element)
        {
            var part = element.Part;
            part.Material.MaterialString = element.RelatedElements[0].GetMaterialString(materials);
            part.Modify();
        }

        /// <summary>
        /// Sets the new profile and resets rotation to TOP with no offset, then calls Modify so
        /// GetCoordinateSystem reflects the new profile. The rotation offset is then computed from
        /// the file element's transformation matrix, and a second Modify stores it.
        /// </summary>
        private void ChangeLinearElementProfile(ModelPart element)
        {
            var beam = element.Part as TSM.Beam;
            var newElement = element.RelatedElements[0] as LinearElementImport;
            beam.Profile.ProfileString = newElement.GetProfileString(profiles);

            beam.Position.Rotation = TSM.Position.RotationEnum.TOP;
            beam.Position.RotationOffset = 0;
            beam.Modify();
            beam.Position.RotationOffset = Utils.RotationFromAxisToTekla(beam.GetCoordinateSystem(), newElement.TrMatrix, profiles[newElement.ProfileIndex].ProfileItemType, newElement.IsIncorrectColumn, profiles[newElement.ProfileIndex].extraRotation);

            beam.Modify();

        }

        /// <summary>
        /// Same half-difference rule as for walls, applied to DepthOffset. Contour plate operatives
        /// are updated the same way before the slab is modified.
        /// </summary>
        private static void ChangeContourPlateThickness(ModelPart element)
        {
            var slab = element.Part as TSM.ContourPlate;
            var newElement = element.RelatedElements[0] as RegionElementImport;
            var prevThickness = element.AnalysisParts[0].AnalysisArea.Thickness;
            var newThickness = newElement.Thickness;
            slab.Profile.ProfileString = Utils.FormatRegionProfileString("PL" + newThickness.ToString());

            if (slab.Position.Depth != TSM.Position.DepthEnum.MIDDLE)
            {
                var offset = (prevThickness - newThickness)/2;
                slab.Position.DepthOffset += offset;
            }

            var booleans = slab.GetBooleans();
            while (booleans.MoveNext() && booleans.Current is TSM.BooleanPart)
            {
                TSM.Part op = (booleans.Current as TSM.BooleanPart).OperativePart;
                if (op is TSM.ContourPlate)
                {
                    ChangeThicknessOfContourPlate(op as TSM.ContourPlate, newThickness, prevThickness);
                    (op as TSM.ContourPlate).Modify();
                }
            }

            slab.Modify();

        }

        /// <summary>
        /// Replaces the plate outline with the file element's part contour and centers it at middle
        /// depth. Cuts are removed first, and the element's hole contours are cut again after
        /// Modify.
        /// </summary>
        private static void ChangeContourPlateGeometry(ModelPart element)
        {
            var slab = element.Part as TSM.ContourPlate;
            var newElement = element.RelatedElements[0] as RegionElementImport;
            DeleteCuts(slab);


            var points = newElement.GetPartContourPoints();
            var contour = new TSM.Contour();
            foreach (var item in points)
            {
                contour.AddContourPoint(item);
            }
            slab.Contour = contour;

            slab.Position.Depth = TSM.Position.DepthEnum.MIDDLE;
            slab.Position.DepthOffset = 0;
            slab.Modify();
            InsertCuts(GetHoleContours(newElement, slab), slab);
        }

        /// <summary>
        /// Moves the beam to the new curve end points and centers it in depth and plane; existing
        /// cuts are deleted first.
        /// </summary>
        private static void ChangeLinearElementGeometry(ModelPart element)
        {
            var beam = element.Part as TSM.Beam;
            var newElement = element.RelatedElements[0] as LinearElementImport;
            DeleteCuts(beam);

            beam.StartPoint = newElement.Curve.StartPoint;
            beam.EndPoint = newElement.Curve.EndPoint;


            beam.Position.Depth = TSM.Position.DepthEnum.MIDDLE;
            beam.Position.DepthOffset = 0;
            beam.Position.Plane = TSM.Position.PlaneEnum.MIDDLE;
            beam.Position.PlaneOffset = 0;
            beam.Modify();
        }

        /// <summary>
        /// Deletes every boolean attached to the part.
        /// </summary>
        private static void DeleteCuts(TSM.Part part)
        {
            var booleans = part.GetBooleans();

            while (booleans.MoveNext())
            {
                (booleans.Current as TSM.Boolean).Delete();
            }
        }

        /// <summary>
        /// Turns each temporary hole plate into a cut on the part, then deletes the plate. An
        /// exception on one hole is swallowed, so the remaining holes are still tried.
        /// </summary>
        private static void InsertCuts(List<TSM.ContourPlate> holeParts, TSM.Part insertedPart)
        {
            foreach (var holePart in holeParts)
            {
                try
                {
                    var boolPart = new TSM.BooleanPart();
                    boolPart.Father = insertedPart;
                    boolPart.SetOperativePart(holePart);
                    boolPart.Insert();
                    holePart.Delete();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Builds a temporary plate over the hole contour with the father's material and thickness,
        /// for use as an operative part. For walls, the thickness is the text after '*' and the
        /// wall plane maps to plate depth: middle to middle, left to front, right to behind, with
        /// PlaneOffset as DepthOffset. Other parts copy depth and profile directly.
        /// </summary>
        private static TSM.ContourPlate InsertHole(Contour contour, TSM.Part father)
        {
            var holePart = new TSM.ContourPlate();
            holePart.Material.MaterialString = father.Material.MaterialString;
            if (Utils.ConvertModelObjectToImportableType(father) == Importable.Walls)
            {
                holePart.Profile.ProfileString = Utils.FormatRegionProfileString("PL" + father.Profile.ProfileString.Split('*')[1]);
                switch (father.Position.Plane)
                {
                    case TSM.Position.PlaneEnum.MIDDLE:
                        holePart.Position.Depth = TSM.Position.DepthEnum.MIDDLE;
                        break;
                    case TSM.Position.PlaneEnum.LEFT:
                        holePart.Position.Depth = TSM.Position.DepthEnum.FRONT;
                        break;
                    case TSM.Position.PlaneEnum.RIGHT:
                        holePart.Position.Depth = TSM.Position.DepthEnum.BEHIND;
                        break;
                    default:
                        break;
                }
                holePart.Position.DepthOffset = father.Position.PlaneOffset;
            }
            else
            {
                holePart.Position.Depth = father.Position.Depth;
                holePart.Position.DepthOffset = father.Position.DepthOffset;
                holePart.Profile.ProfileString = Utils.FormatRegionProfileString(father.Profile.ProfileString);
            }
            // Name and class are the same for every hole plate created here.
            holePart.Name = "AXISVM_HOLE";
            holePart.Class = "BlOpCl";
            foreach (var point in contour.ContourPoints)
            {
                holePart.AddContourPoint(point);
            }

            holePart.Insert();

            return holePart;
        }

        /// <summary>
        /// Inserts one hole plate per hole contour of the file element; the outer contour is
        /// skipped.
        /// </summary>
        private static List<TSM.ContourPlate> GetHoleContours(RegionElementImport newElement, TSM.Part insertedPart)
        {
            var holeParts = new List<TSM.ContourPlate>();
            foreach (var item in newElement.Contours.Where(x => x.IsHole))
            {
                holeParts.Add(InsertHole(item, insertedPart));
            }

            return new List<TSM.ContourPlate>(holeParts);
        }

        /// <summary>
        /// Appends each part's index and importable type under its workflow type, creating that
        /// list on first use.
        /// </summary>
        private static void ClassifyElements(List<ModelPart> modelParts, Dictionary<WorkflowType, List<System.Tuple<int, Importable>>> classified)
        {
            for (int i = 0; i < modelParts.Count; i++)
            {
                if (classified.ContainsKey(modelParts[i].WorkflowType))
                {
                    classified[modelParts[i].WorkflowType].Add(new System.Tuple<int, Importable>(i, modelParts[i].ImportableType));
                }
                else
                {
                    classified.Add(modelParts[i].WorkflowType, new List<System.Tuple<int, Importable>> { new System.Tuple<int, Importable>(i, modelParts[i].ImportableType) });
                }
            }
        }

        /// <summary>
        /// Collects the nodes of the selected analysis model that have any restrained direction, so
        /// file supports can be matched by position.
        /// </summary>
        private void GetSupportPoints()
        {
            var nodeEnumerator = analModel.AnalysisNodes;

            while (nodeEnumerator.MoveNext())
            {
                var node = nodeEnumerator.Current as TSA.AnalysisNode;

                if (node.Support.Support.Any(x => x != TSA.AnalysisSupport.SupportEnum.FREE))
                {
                    currentSupports.Add(node);
                }
            }
        }
        private void RemoveLinearElementWithIndex(int index)
        {
            linearElements.RemoveAt(index);
        }

        private void RemoveRegionElementWithIndex(int index)
        {
            regionElements.RemoveAt(index);
        }

        /// <summary>
        /// Walks both lists from the end so RemoveAt does not shift indexes still to be visited.
        /// Supports are all or nothing, under one importable flag.
        /// </summary>
        private void RemoveNotImportableElements()
        {
            for (int i = linearElements.Count - 1; i > -1; i--)
            {
                if (!importables.Contains(linearElements[i].ImportableType))
                {
                    RemoveLinearElementWithIndex(i);
                }
            }

            for (int i = regionElements.Count - 1; i > -1; i--)
            {
                if (!importables.Contains(regionElements[i].ImportableType))
                {
                    RemoveRegionElementWithIndex(i);
                }
            }

            if (!importables.Contains(Importable.Supports))
            {
                supportElements = new List<SupportElementImport>();
            }
        }

        /// <summary>
        /// Sets each model part's workflow type by pairing it with file elements through its
        /// workflow GUID. A part without a GUID is Missing, and a GUID with no elements means
        /// Deleted. One analysis part against one element is compared directly, and more analysis
        /// parts than elements is Ambiguous; otherwise each analysis part is compared with every
        /// element. Claimed GUIDs are flagged for the caller, each part reports one progress unit,
        /// and a second pass gathers change types for Modified parts.
        /// </summary>
        private void ProcessElementsWorkflow(List<ElementImport> elements, List<ModelPart> modelParts, Dictionary<string, System.Tuple<List<ElementImport>, bool>> collectedWorkflowGuids)
        {
            foreach (var modelElement in modelParts)
            {
                var changeTypes = new List<ChangeType>();
                bool ambiguousChanges = false;
                // An empty GUID means the part carries no workflow GUID and cannot be paired.
                if (modelElement.WorkflowGuid != "")
                {
                    if (collectedWorkflowGuids.ContainsKey(modelElement.WorkflowGuid))
                    {
                        // The model part takes the whole element list for its GUID and marks the
                        // GUID as claimed, so those elements are not inserted as new.
                        modelElement.RelatedElements = collectedWorkflowGuids[modelElement.WorkflowGuid].Item1;
                        collectedWorkflowGuids[modelElement.WorkflowGuid] = new System.Tuple<List<ElementImport>, bool>(collectedWorkflowGuids[modelElement.WorkflowGuid].Item1, true);
                    }

                    //Tekla elemhez nem tartozik axis elem
                    if (!collectedWorkflowGuids.ContainsKey(modelElement.WorkflowGuid) || collectedWorkflowGuids[modelElement.WorkflowGuid].Item1.Count == 0)
                    {
                        //Törölt elem
                        modelElement.WorkflowType = WorkflowType.Deleted;
                    }
                    //Egy-Egy
                    else if (modelElement.AnalysisParts.Count == 1 && collectedWorkflowGuids[modelElement.WorkflowGuid].Item1.Count == 1)
                    {
                        // A comparison that throws, for example CompareFrame on an arc whose ends
                        // did not move, makes the part Ambiguous.
                        try
                        {
                            changeTypes = CompareElements(collectedWorkflowGuids[modelElement.WorkflowGuid].Item1[0], modelElement.AnalysisParts[0]);
                        }
                        catch (Exception)
                        {
                            ambiguousChanges = true;
                        }
                        //Elyukadolódott elem
                        if (ambiguousChanges)
                        {
                            modelElement.WorkflowType = WorkflowType.Ambiguous;
                            modelElement.AnalysisParts[0].ChangeTypes = new List<ChangeType>();
                        }
                        //Nem módosult
                        else if (changeTypes.Count == 0)
                        {
                            modelElement.WorkflowType = WorkflowType.Unchanged;
                            modelElement.AnalysisParts[0].ChangeTypes = new List<ChangeType>();
                        }
                        //Módosult elem
                        else
                        {
                            modelElement.WorkflowType = WorkflowType.Modified;
                            modelElement.AnalysisParts[0].ChangeTypes = changeTypes;
                        }
                    }
                    //Sok-Sok vagy Egy-Sok
                    else if (modelElement.AnalysisParts.Count <= collectedWorkflowGuids[modelElement.WorkflowGuid].Item1.Count)
                    {
                        var partChanges = new List<WorkflowType>();
                        foreach (var anPart in modelElement.AnalysisParts)
                        {
                            var changes = CompareElements(collectedWorkflowGuids[modelElement.WorkflowGuid].Item1, anPart);
                            var changeList = new List<ChangeType>();
                            if (changes.Any(x => x.Count == 0))
                            {
                                partChanges.Add(WorkflowType.Unchanged);
                            }
                            else if (changes.Count != collectedWorkflowGuids[modelElement.WorkflowGuid].Item1.Count)
                            {
                                partChanges.Add(WorkflowType.Ambiguous);
                            }
                            else
                            {
                                partChanges.Add(WorkflowType.Modified);
                                changeList = changes.Aggregate((x, y) => x.Concat(y).ToList()).Distinct().ToList();
                                anPart.ChangeTypes = changeList;
                            }
                        }

                        // This can happen only when the model part has no analysis parts.
                        if (partChanges.Count == 0)
                        {
                            //Elyukadolódott elem
                            modelElement.WorkflowType = WorkflowType.Ambiguous;
                            modelElement.RelatedElements = collectedWorkflowGuids[modelElement.WorkflowGuid].Item1;
                        }
                        else if (partChanges.Any(x => x != WorkflowType.Unchanged))
                        {
                            modelElement.WorkflowType = partChanges.Any(x => x == WorkflowType.Ambiguous) ? WorkflowType.Ambiguous : WorkflowType.Modified;
                            modelElement.RelatedElements = collectedWorkflowGuids[modelElement.WorkflowGuid].Item1;
                        }
                        else
                        {
                            modelElement.WorkflowType = WorkflowType.Unchanged;
                            modelElement.RelatedElements = collectedWorkflowGuids[modelElement.WorkflowGuid].Item1;
                        }
                    }
                    else if (modelElement.AnalysisParts.Count > collectedWorkflowGuids[modelElement.WorkflowGuid].Item1.Count)
                    {
                        //Elyukadolódott elem
                        modelElement.WorkflowType = WorkflowType.Ambiguous;
                        modelElement.RelatedElements = collectedWorkflowGuids[modelElement.WorkflowGuid].Item1;
                    }
                }
                else
                {
                    //Hiányzó elem
                    modelElement.WorkflowType = WorkflowType.Missing;
                }

                NewProgress(1);
            }

            // Second pass: a Modified part's change types become the union of its analysis parts'
            // change types, in first-seen order. DoWorkflow reads this list.
            foreach (var modelElement in modelParts)
            {
                if (modelElement.WorkflowType == WorkflowType.Modified)
                {
                    var changeTypes = new List<ChangeType>();
                    foreach (var anPart in modelElement.AnalysisParts)
                    {
                        foreach (var changeType in anPart.ChangeTypes)
                        {
                            if (!changeTypes.Contains(changeType))
                            {
                                changeTypes.Add(changeType);
                            }
                        }
                    }
                    modelElement.ChangeTypes = changeTypes;
                }
            }
        }

        /// <summary>
        /// Compares one analysis part against each element. Comparisons that throw are dropped, so
        /// the result can be shorter than elems.
        /// </summary>
        private List<List<ChangeType>> CompareElements(List<ElementImport> elems, AnalPart oldElem)
        {
            var changes = new List<List<ChangeType>>();
            foreach (var item in elems)
            {
                try
                {
                    changes.Add(CompareElements(item, oldElem));
                }
                catch (Exception)
                {

                }
            }
            return changes;
        }

        /// <summary>
        /// Anything that is not a linear element is compared as a region.
        /// </summary>
        private List<ChangeType> CompareElements(ElementImport element, AnalPart oldElem)
        {
            if (element is LinearElementImport)
            {
                return CompareLinearElements(element as LinearElementImport, oldElem);
            }
            else
            {
                return CompareRegionElements(element as RegionElementImport, oldElem);
            }
        }

        /// <summary>
        /// Groups analysis parts by the model part they belong to and wraps each group in a
        /// ModelPart. A group whose ModelPart constructor throws ArgumentException is left out.
        /// Each analysis part reports 4 progress units.
        /// </summary>
        private List<ModelPart> CreateModelParts()
        {
            var modelPartDictionary = new Dictionary<Tekla.Structures.Identifier, List<TSA.AnalysisPart>>();

            var anSelector = analModel.AnalysisParts;
            // Reset lets the enumerator be walked from the start even if it was used before.
            anSelector.Reset();
            while (anSelector.MoveNext())
            {
                var analPart = anSelector.Current as TSA.AnalysisPart;
                if (modelPartDictionary.ContainsKey(analPart.PartID))
                {
                    modelPartDictionary[analPart.PartID].Add(analPart);
                }
                else
                {
                    modelPartDictionary.Add(analPart.PartID, new List<TSA.AnalysisPart> { analPart });
                }
                NewProgress(4);
            }

            var modelParts = new List<ModelPart>();

            foreach (var elem in modelPartDictionary)
            {
                try
                {
                    var part = new ModelPart(elem.Key, elem.Value);
                    modelParts.Add(part);

                }
                catch (ArgumentException)
                {

                }
            }

            return modelParts;
        }

        /// <summary>
        /// Groups analysis parts by their part's workflow GUID, each with a flag that starts false.
        /// Parts without the GUID are listed as missing, except beams of type strip footing or
        /// column.
        /// </summary>
        private Dictionary<string, System.Tuple<List<TSA.AnalysisPart>, bool>> CollectAnalysisPartsForProcessing(out List<Tekla.Structures.Identifier> missingElements)
        {
            var collectedWorkflowGuids = new Dictionary<string, System.Tuple<List<TSA.AnalysisPart>, bool>>();
            missingElements = new List<Tekla.Structures.Identifier>();
            var anSelector = analModel.AnalysisParts;
            while (anSelector.MoveNext())
            {
                var analPart = anSelector.Current as TSA.AnalysisPart;
                var modelPart = model.SelectModelObject(analPart.PartID) as TSM.Part;
                string guid = "";
                if (modelPart.GetUserProperty(Constants.WorkflowGuidName, ref guid))
                {
                    if (!collectedWorkflowGuids.ContainsKey(guid))
                    {
                        collectedWorkflowGuids.Add(guid, new System.Tuple<List<TSA.AnalysisPart>, bool>(new List<TSA.AnalysisPart> { analPart }, false));
                    }
                    else
                    {
                        collectedWorkflowGuids[guid].Item1.Add(analPart);
                    }

                }
                else
                {
                    if (!(modelPart is TSM.Beam) ||
                        (modelPart is TSM.Beam && (modelPart as TSM.Beam).Type != TSM.Beam.BeamTypeEnum.STRIP_FOOTING && (modelPart as TSM.Beam).Type != TSM.Beam.BeamTypeEnum.COLUMN))
                    {
                        missingElements.Add(modelPart.Identifier);
                    }
                }
                NewProgress(4);
            }
            return collectedWorkflowGuids;
        }

        /// <summary>
        /// Change types in the order Material, Thickness, Geometry; an empty list means unchanged.
        /// </summary>
        private List<ChangeType> CompareRegionElements(RegionElementImport newElem, AnalPart oldElem)
        {
            var changeTypes = new List<ChangeType>();

            if (CompareMaterial(materials.Find(x => x.MaterialIndex == newElem.MaterialIndex), oldElem.AnalysisArea.Material))
            {
                changeTypes.Add(ChangeType.Material);
            }
            if (CompareThickness(newElem, oldElem.AnalysisArea))
            {
                changeTypes.Add(ChangeType.Thickness);
            }
            if (ComparePolygon(newElem, oldElem.AnalysisArea))
            {
                changeTypes.Add(ChangeType.Geometry);
            }

            return changeTypes;
        }

        /// <summary>
        /// Changed when the outer contour or the set of hole contours differs.
        /// </summary>
        private bool ComparePolygon(RegionElementImport newElem, TSA.AnalysisArea oldElem)
        {

            var oldContour = oldElem.Area.Positions;
            var oldHoles = oldElem.AreaHoles;

            var newContours = newElem.Contours;
            var contour = newContours.Find(x => !x.IsHole);
            var holeContours = newContours.FindAll(x => x.IsHole);

            return CompareContour(contour, oldContour) || CompareHoleContours(holeContours, oldHoles);
        }

        /// <summary>
        /// Two-way match: every old hole must equal some new hole, and every new hole some old one.
        /// Returns true when either direction finds an unmatched hole. Counts are not compared, so
        /// two equal new holes against one old hole still match. No holes on either side gives
        /// false.
        /// </summary>
        private bool CompareHoleContours(List<Contour> newContours, List<TSA.AnalysisAreaPolygon> oldContours)
        {
            bool allMatched = true;
            foreach (var oldContour in oldContours)
            {
                bool found = false;
                foreach (var contour in newContours)
                {
                    found = !CompareContour(contour, oldContour.Positions);
                    if (found)
                    {
                        break;
                    }
                }
                if (!found)
                {
                    allMatched = false;
                    break;
                }
            }
            if (allMatched)
            {
                foreach (var contour in newContours)
                {
                    bool found = false;
                    foreach (var oldContour in oldContours)
                    {
                        found = !CompareContour(contour, oldContour.Positions);
                        if (found)
                        {
                            break;
                        }
                    }
                    if (!found)
                    {
                        allMatched = false;
                        break;
                    }
                }
            }

            return !allMatched;
        }

        /// <summary>
        /// Compares point sets, not sequences. Each old point must lie within editingTolerance of
        /// some new point, and the reverse is checked only if that first pass held. Order and start
        /// point don't matter, so a square listed from another corner is unchanged. Returns true
        /// when changed.
        /// </summary>
        private bool CompareContour(Contour newContour, List<TSA.AnalysisPosition> oldContour)
        {
            bool changedContour = false;
            bool equalPoints = true;

            foreach (var item in oldContour)
            {
                equalPoints = equalPoints && newContour.ContourPoints.Exists(x => new T3D.Point(item.Node.Position.X, item.Node.Position.Y, item.Node.Position.Z).CloseEnough(new T3D.Point(x.X, x.Y, x.Z), editingTolerance));
            }
            if (equalPoints)
            {
                foreach (var item in newContour.ContourPoints)
                {
                    equalPoints = equalPoints && oldContour.Exists(x => new T3D.Point(item.X, item.Y, item.Z).CloseEnough(new T3D.Point(x.Node.Position.X, x.Node.Position.Y, x.Node.Position.Z), editingTolerance));
                }
            }

            changedContour = changedContour || !equalPoints;

            return changedContour;

        }

        /// <summary>
        /// True when the thickness differs by more than editingTolerance.
        /// </summary>
        private bool CompareThickness(RegionElementImport newElem, TSA.AnalysisArea oldElem)
        {
            return !newElem.Thickness.CloseEnough(oldElem.Thickness, editingTolerance);
        }

        /// <summary>
        /// Change types in the order Material, Profile, Geometry. CompareFrame can throw for arcs,
        /// and callers treat that as ambiguous.
        /// </summary>
        private List<ChangeType> CompareLinearElements(LinearElementImport newElem, AnalPart oldElem)
        {
            var changeTypes = new List<ChangeType>();

            if (CompareMaterial(materials.Find(x => x.MaterialIndex == newElem.MaterialIndex), oldElem.AnalysisBar.Material))
            {
                changeTypes.Add(ChangeType.Material);
            }
            if (CompareSection(newElem, oldElem))
            {
                changeTypes.Add(ChangeType.Profile);
            }
            if (CompareFrame(newElem, oldElem.AnalysisBar))
            {
                changeTypes.Add(ChangeType.Geometry);
            }

            return changeTypes;
        }

        /// <summary>
        /// Uses the catalog material the user assigned in preference to the file's own name, then
        /// compares names ignoring case. Returns true when they differ.
        /// </summary>
        private bool CompareMaterial(MaterialImport newMaterial, TSA.AnalysisMaterial oldMaterial)
        {
            if (newMaterial.AssignedMaterial != null)
            {
                return newMaterial.AssignedMaterial.MaterialName.ToLower() != oldMaterial.Name.ToLower();
            }
            else
            {
                return newMaterial.Name.ToLower() != oldMaterial.Name.ToLower();
            }


        }

        /// <summary>
        /// A bar counts as curved only if both its radius and its radius direction are nonzero.
        /// </summary>
        private static AxisType DetermineAxisType(TSA.AnalysisBar analysisBar)
        {
            if (analysisBar.Curvature.Radius != 0 && analysisBar.Curvature.RadiusDirection != new T3D.Vector(0, 0, 0))
            {
                return AxisType.Curve;
            }
            else
            {
                return AxisType.Linear;
            }
        }

        /// <summary>
        /// Only an Arc counts as curved; any other curve type counts as linear.
        /// </summary>
        private static AxisType DetermineAxisType(T3D.ICurve curve)
        {
            if (curve is T3D.Arc)
            {
                return AxisType.Curve;
            }
            else
            {
                return AxisType.Linear;
            }
        }

        /// <summary>
        /// Changed when straight and curved differ, or when the end points don't match in either
        /// direction; a reversed bar with the same ends counts as unchanged. An arc that passes
        /// both checks throws NotSupportedException.
        /// </summary>
        private bool CompareFrame(LinearElementImport newElem, TSA.AnalysisBar oldElem)
        {
            bool changed = false;

            var oldFrameType = DetermineAxisType(oldElem);

            changed = changed || oldFrameType != DetermineAxisType(newElem.Curve);

            var oldCurveStartPoint = oldElem.Positions.First().Node.Position;
            var oldCurveEndPoint = oldElem.Positions.Last().Node.Position;
            bool correctOrientation = (oldCurveStartPoint.CloseEnough(newElem.Curve.StartPoint, editingTolerance) && oldCurveEndPoint.CloseEnough(newElem.Curve.EndPoint, editingTolerance)) ||
                (oldCurveStartPoint.CloseEnough(newElem.Curve.EndPoint, editingTolerance) && oldCurveEndPoint.CloseEnough(newElem.Curve.StartPoint, editingTolerance));

            changed = changed || !correctOrientation;

            if (!changed && newElem.Curve is T3D.Arc)
            {
                throw new NotSupportedException("Arc comparison is not supported.");
            }

            return changed;
        }

        /// <summary>
        /// Changed when the catalog profile type differs, or when a file parameter differs from the
        /// model part's catalog parameter beyond editingTolerance. Parameters whose names contain
        /// SLOPE or RADIUS are skipped, and a parameter missing from the catalog profile must be
        /// about zero. The rotation check runs last. Example: a file height of 300 against a
        /// catalog height of 300.005, with tolerance 0.01, counts as unchanged.
        /// </summary>
        private bool CompareSection(LinearElementImport newElem, AnalPart oldElem)
        {
            bool changed = false;
            var origBeam = model.SelectModelObject(oldElem.PartId) as TSM.Part;
            var newProf = profiles[newElem.ProfileIndex];
            var actualProf = Utils.GetProfile(origBeam.Profile.ProfileString);

            changed = changed || newProf.ProfileItemType != actualProf.ProfileItemType;

            var actualProfParams = actualProf.aProfileItemParameters.Cast<TSC.ProfileItemParameter>().ToList();
            foreach (var param in newProf.Parameters)
            {
                if (changed)
                {
                    break;
                }
                if (param.Key.Contains("SLOPE") || param.Key.Contains("RADIUS"))
                {
                    continue;
                }
                var newParamName = param.Key;
                var newParamValue = param.Value;
                var actualParam = actualProfParams.FirstOrDefault(x => x.Property == newParamName);
                if (actualParam != null)
                {
                    changed = changed || !actualParam.Value.CloseEnough(newParamValue, editingTolerance);
                }
                else
                {
                    changed = changed || !newParamValue.CloseEnough(0, editingTolerance);
                }
            }

            changed = changed || CompareSectionRotation(newElem, oldElem);

            return changed;
        }

        /// <summary>
        /// Builds the old section axes from the bar end points and the part's up direction,
        /// swapping start and end for L, Z and lipped Z sections. The new axes come from the first
        /// two rows of the file's transformation matrix, normalized. Changed when either the X or
        /// the Y axis differs beyond editingTolerance.
        /// </summary>
        private bool CompareSectionRotation(LinearElementImport newElem, AnalPart oldElem)
        {
            var newSectionShape = ProfileData.GetRevitSectionOfProfile(Utils.GetProfile(newElem.GetProfileString(profiles)));
            T3D.CoordinateSystem oldCoordSys;
            if (newSectionShape == StructuralSectionShape.LAngle || newSectionShape == StructuralSectionShape.ZProfile || newSectionShape == StructuralSectionShape.ZProfileWithLips)
            {
                oldCoordSys = Utils.CoordSysFromTeklaToAxis(oldElem.AnalysisBar.Positions.Last().Node.Position, oldElem.AnalysisBar.Positions.First().Node.Position, oldElem.UpDirection.GetNormal(), newSectionShape);
            }
            else
            {
                oldCoordSys = Utils.CoordSysFromTeklaToAxis(oldElem.AnalysisBar.Positions.First().Node.Position, oldElem.AnalysisBar.Positions.Last().Node.Position, oldElem.UpDirection.GetNormal(), newSectionShape);
            }
            var newMatrix = newElem.TrMatrix;
            var newCoordSys = new T3D.CoordinateSystem(new T3D.Point(0, 0, 0), new T3D.Vector(newMatrix[0, 0], newMatrix[0, 1], newMatrix[0, 2]).GetNormal(), new T3D.Vector(newMatrix[1, 0], newMatrix[1, 1], newMatrix[1, 2]).GetNormal());

            return !oldCoordSys.AxisX.CloseEnough(newCoordSys.AxisX, editingTolerance) || !oldCoordSys.AxisY.CloseEnough(newCoordSys.AxisY, editingTolerance);
        }

        /// <summary>
        /// Adds units and reports an integer percentage: 37 of 150 gives 3700 / 150 = 24.
        /// </summary>
        private void NewProgress(int value)
        {
            currentProgress += value;
            importWorker.ReportProgress(currentProgress * 100 / fullProgress);
        }

        /// <summary>
        /// Clears the count and reports 0, so the bar restarts for the next phase.
        /// </summary>
        private void ResetProgress()
        {
            currentProgress = 0;
            importWorker.ReportProgress(0);
        }

        /// <summary>
        /// Sets the work area of every model view to the box around all parts of the model.
        /// </summary>
        private static void FitWorkArea()
        {
            // min and max stay null until the first part is seen, then grow to the box around
            // every part's solid.
            T3D.Point min = null, max = null;
            var parts = new TSM.Model().GetModelObjectSelector().GetObjectsByFilter(new TSF.BinaryFilterExpression(new TSFC.ObjectFilterExpressions.Type(), TSF.NumericOperatorType.IS_EQUAL, new TSF.NumericConstantFilterExpression(Tekla.Structures.TeklaStructuresDatabaseTypeEnum.PART)));
            while (parts.MoveNext())
            {
                if (parts.Current is TSM.Part part)
                {
                    var solid = part.GetSolid();
                    min = min == null ? new T3D.Point(solid.MinimumPoint) : new T3D.Point(Math.Min(min.X, solid.MinimumPoint.X), Math.Min(min.Y, solid.MinimumPoint.Y), Math.Min(min.Z, solid.MinimumPoint.Z));
                    max = max == null ? new T3D.Point(solid.MaximumPoint) : new T3D.Point(Math.Max(max.X, solid.MaximumPoint.X), Math.Max(max.Y, solid.MaximumPoint.Y), Math.Max(max.Z, solid.MaximumPoint.Z));
                }
            }
            // A model without parts leaves every view unchanged.
            if (min == null)
                return;

            var views = TSMU.ViewHandler.GetAllViews();
            while (views.MoveNext())
            {
                views.Current.WorkArea = new T3D.AABB(min, max);
                views.Current.Modify();
            }
        }

        /// <summary>
        /// Stamps each part inserted during this import with its element's workflow GUID, and with
        /// its own Tekla GUID as the original GUID. Elements without an InsertedId are skipped.
        /// Each stamped element reports one progress unit.
        /// </summary>
        private void InsertWorkflowGuids()
        {
            foreach (var item in linearElements)
            {
                if (item.InsertedId != null)
                {
                    var beam = model.SelectModelObject(item.InsertedId) as TSM.Part;

                    beam.SetUserProperty(Constants.WorkflowGuidName, item.WorkflowGuid);
                    beam.SetUserProperty(Constants.OriginalGuidName, beam.Identifier.GUID.ToString());
                    beam.Modify();
                    NewProgress(1);
                }
            }
            foreach (var item in regionElements)
            {
                if (item.InsertedId != null)
                {
                    var part = model.SelectModelObject(item.InsertedId) as TSM.Part;

                    part.SetUserProperty(Constants.WorkflowGuidName, item.WorkflowGuid);
                    part.SetUserProperty(Constants.OriginalGuidName, part.Identifier.GUID.ToString());
                    part.Modify();
                    NewProgress(1);
                }
            }
        }

        /// <summary>
        /// Turns each reinforcement record into bar entries attached to file elements. Each
        /// representation becomes an entry, and every rebar placement copies its representation's
        /// shape to the placement point and fills in diameter and grade. Stirrup runs of linear
        /// elements are split where the spacing changes. Single bars are then grouped, and groups
        /// whose outer bars bound one set become tapered entries that replace their members.
        /// Finally, each entry is added to the element with the matching id.
        /// </summary>
        private void FillElementsWithUsefulReinforcementData()
        {
            foreach (var reinforcement in reinforcements)
            {
                //Adatok összegyűjtése a felső-alsó representationból
                var usefulReinforcements = new List<UsefulReinforcementImport>();
                // The bottom representations and rebars are added to these lists below, so one
                // lookup by id covers both layers.
                var representations = reinforcement.TopReinforcement.Representations;

                foreach (var rep in reinforcement.TopReinforcement.Representations)
                {
                    if (rep is StirrupImport)
                    {
                        // A stirrup carries its stirrup diameter as the alternative diameter; any
                        // other bar repeats its own diameter.
                        usefulReinforcements.Add(new UsefulReinforcementImport(reinforcement.ElemIndex, reinforcement.ElemType, rep.Diameter, (rep as StirrupImport).StirrupDiameter, rep.Id, true));
                    }
                    else
                    {
                        usefulReinforcements.Add(new UsefulReinforcementImport(reinforcement.ElemIndex, reinforcement.ElemType, rep.Diameter, rep.Diameter, rep.Id, true));
                    }
                }
                if (reinforcement.BottomReinforcement != null)
                {
                    representations.AddRange(reinforcement.BottomReinforcement.Representations);
                    foreach (var rep in reinforcement.BottomReinforcement.Representations)
                    {
                        if (rep is StirrupImport)
                        {
                            usefulReinforcements.Add(new UsefulReinforcementImport(reinforcement.ElemIndex, reinforcement.ElemType, rep.Diameter, (rep as StirrupImport).StirrupDiameter, rep.Id, false));
                        }
                        else
                        {
                            usefulReinforcements.Add(new UsefulReinforcementImport(reinforcement.ElemIndex, reinforcement.ElemType, rep.Diameter, rep.Diameter, rep.Id, false));
                        }
                    }
                }
                var rebars = reinforcement.TopReinforcement.Rebars;
                if (reinforcement.BottomReinforcement != null)
                {
                    rebars.AddRange(reinforcement.BottomReinforcement.Rebars);
                }

                foreach (var rebar in rebars)
                {
                    for (int i = 0; i < rebar.RepresentationIds.Count; i++)
                    {
                        try
                        {
                            var exactRep = representations.Find(x => x.Id == rebar.RepresentationIds[i]);
                            //Ha a pilléré "stirrup"-ként lett megadva csak a középvonalat (2 pontot) ad hozzá, és ebben az esetben nem létezik hozzá a rep
                            var usefulIndex = usefulReinforcements.FindIndex(x => x.RepresentationId == rebar.RepresentationIds[i]);
                            if (reinforcement.ElemType == ElementType.Linear && exactRep.ContourPoints.Count == 2)
                            {
                                usefulReinforcements.Add(new UsefulReinforcementImport(reinforcement.ElemIndex, reinforcement.ElemType, exactRep.Diameter, exactRep.Diameter, exactRep.Id, true));
                                usefulIndex = usefulReinforcements.Count - 1;
                            }
                            // Each placement moves the representation so that its first contour
                            // point lands on the rebar's operator vector. An operator at (100, 0,
                            // 0) with a first point at (0, 0, 0) moves every point 100 along X,
                            // keeping chamfers.
                            var movingVec = new T3D.Vector(rebar.OperatorVectors[i] - representations.Find(x => x.Id == usefulReinforcements[usefulIndex].RepresentationId).ContourPoints[0]);
                            var originalPoints = exactRep.ContourPoints;
                            var insertedPoints = new List<TSM.ContourPoint>();
                            for (int j = 0; j < originalPoints.Count; j++)
                            {
                                insertedPoints.Add(new TSM.ContourPoint(originalPoints[j] + movingVec, originalPoints[j].Chamfer));
                            }
                            usefulReinforcements[usefulIndex].AddRebarPosition(insertedPoints);
                            // Diameter fallback when the nominal diameter is zero: the rebar's
                            // diameter, else the alternative diameter, else 12.
                            if (usefulReinforcements[usefulIndex].NominalDiameter.CloseEnough(0))
                            {
                                if (rebar.Diameter.CloseEnough(0))
                                {
                                    if (usefulReinforcements[usefulIndex].AlternativeActualDiameter.CloseEnough(0))
                                    {
                                        usefulReinforcements[usefulIndex].SetDiameter(12d);
                                    }
                                    else
                                    {
                                        usefulReinforcements[usefulIndex].SetDiameter(usefulReinforcements[usefulIndex].AlternativeActualDiameter);
                                    }
                                }
                                else
                                {
                                    usefulReinforcements[usefulIndex].SetDiameter(rebar.Diameter);
                                }

                            }
                            // The rebar's grade is applied only if that material name exists in
                            // the catalog.
                            if (Utils.MaterialNameExists(rebar.MaterialQuality))
                            {
                                usefulReinforcements[usefulIndex].SetMaterialGrade(rebar.MaterialQuality);
                            }
                        }
                        catch (NullReferenceException)
                        {
                            //Ha az érvényre vonatkozó vonal nem létezik a representatíonök között
                        }
                    }
                }


                // Maps an entry index to the position where its spacing first changed. Placements
                // after that position move to new entries, and the entry is trimmed afterwards.
                var indexesAndRepSpot = new Dictionary<int, int>();

                // Fixed before the loop, so entries added by splitting are not split again.
                var loopEnd = usefulReinforcements.Count;
                for (int i = 0; i < loopEnd; i++)
                {
                    // Only stirrup-like entries of linear elements with several placements are
                    // split by spacing. Example with five placements spaced 150, 150, 100, 100: at
                    // j = 2 the gap changes, so a new entry starts, placements 3 and 4 are copied
                    // into it, and the original is trimmed after position 2. A change in the last
                    // gap alone does not split.
                    if (usefulReinforcements[i].RebarPositions.Count > 1 && reinforcement.ElemType == ElementType.Linear && usefulReinforcements[i].RebarPositions[0].Count > 2)
                    {
                        var repeatedIndexes = new List<int>();
                        var actualLength = T3D.Distance.PointToPoint(usefulReinforcements[i].RebarPositions[0].First(), usefulReinforcements[i].RebarPositions[1].First());
                        var hosszabb = false;
                        for (int j = 1; j < usefulReinforcements[i].RebarPositions.Count - 1; j++)
                        {
                            if (hosszabb)
                            {
                                usefulReinforcements.Last().AddRebarPosition(usefulReinforcements[i].RebarPositions[j]);
                                if (j == usefulReinforcements[i].RebarPositions.Count - 2)
                                {
                                    usefulReinforcements.Last().AddRebarPosition(usefulReinforcements[i].RebarPositions[j + 1]);
                                }
                            }
                            var nextLength = T3D.Distance.PointToPoint(usefulReinforcements[i].RebarPositions[j].First(), usefulReinforcements[i].RebarPositions[j + 1].First());
                            if (!actualLength.CloseEnough(nextLength, 1) && j + 1 != usefulReinforcements[i].RebarPositions.Count - 1)
                            {
                                usefulReinforcements.Add(new UsefulReinforcementImport(reinforcement.ElemIndex, reinforcement.ElemType, usefulReinforcements[i].ActualDiameter, usefulReinforcements[i].AlternativeActualDiameter, usefulReinforcements[i].RepresentationId, true));
                                usefulReinforcements.Last().SetMaterialGrade(usefulReinforcements[i].MaterialGrade);
                                actualLength = nextLength;
                                if (!hosszabb)
                                {
                                    indexesAndRepSpot.Add(i, j);
                                }
                                repeatedIndexes.Add(j);
                                hosszabb = true;
                            }
                        }
                    }
                }

                foreach (var item in indexesAndRepSpot)
                {
                    usefulReinforcements[item.Key].RemoveRebarPositionsAfterIndex(item.Value);
                }

                // Stirrup entries get a plane through their first point with the normal of their
                // first three points; straight two-point bars get a unit direction.
                foreach (var item in usefulReinforcements)
                {
                    if (item.RebarPositions.Count > 0)
                    {
                        var points = item.RebarPositions[0];
                        if (points.Count > 2)
                        {
                            var arc = new T3D.Arc(points[0], points[2], points[1]);
                            item.SetXDirection(new T3D.GeometricPlane(points[0], arc.Normal));
                        }
                        else if (points.Count == 2)
                        {
                            item.SetXDirection(new T3D.Vector(points.Last() - points.First()).GetNormal());
                        }
                    }
                }


                // Single-placement bars, except two-point bars of linear elements, are grouped
                // under keys that compare equal by element, layer, diameter and plane or
                // direction. A straight bar that matches a group only in the reverse direction
                // joins that group with its direction flipped.
                var unsortedList = new Dictionary<ReinforcementGroupData, List<int>>();

                //Az x-en kívüli kisebb csoportok előállítása
                for (int i = 0; i < usefulReinforcements.Count; i++)
                {
                    if (usefulReinforcements[i].RebarPositions.Count == 1)
                    {
                        if (!(reinforcement.ElemType == ElementType.Linear && usefulReinforcements[i].RebarPositions[0].Count == 2))
                        {
                            ReinforcementGroupData data;
                            ReinforcementGroupData dataOpposite;
                            if (usefulReinforcements[i].RebarPositions[0].Count > 2)
                            {
                                data = new ReinforcementGroupDataPlane(usefulReinforcements[i].ElemIndex, usefulReinforcements[i].IsTopReinforcement, usefulReinforcements[i].NominalDiameter, usefulReinforcements[i].DirectionPlane);
                                dataOpposite = new ReinforcementGroupDataPlane(usefulReinforcements[i].ElemIndex, usefulReinforcements[i].IsTopReinforcement, usefulReinforcements[i].NominalDiameter, usefulReinforcements[i].DirectionPlane);
                            }
                            else
                            {
                                data = new ReinforcementGroupDataVector(usefulReinforcements[i].ElemIndex, usefulReinforcements[i].IsTopReinforcement, usefulReinforcements[i].NominalDiameter, usefulReinforcements[i].DirectionVector);
                                dataOpposite = new ReinforcementGroupDataVector(usefulReinforcements[i].ElemIndex, usefulReinforcements[i].IsTopReinforcement, usefulReinforcements[i].NominalDiameter, -1 * usefulReinforcements[i].DirectionVector);
                            }
                            if (unsortedList.ContainsKey(data))
                            {
                                unsortedList[data].Add(i);
                            }
                            else if (unsortedList.ContainsKey(dataOpposite))
                            {
                                unsortedList[dataOpposite].Add(i);
                                usefulReinforcements[i].SetXDirection(-1 * usefulReinforcements[i].DirectionVector);
                                usefulReinforcements[i].RebarPositions.Reverse();
                            }
                            else
                            {
                                unsortedList[data] = new List<int> { i };
                            }
                        }
                    }
                }

                // Groups with a single bar are taken out of grouping, so those bars stay as
                // individual entries.
                var singleBarGroups = new List<ReinforcementGroupData>();

                foreach (var pair in unsortedList)
                {
                    if (pair.Value.Count == 1)
                    {
                        singleBarGroups.Add(pair.Key);
                    }
                }

                foreach (var pair in singleBarGroups)
                {
                    unsortedList.Remove(pair);
                }

                var notTapered = new List<ReinforcementGroupData>();

                // For each group, the two bars whose nearest end points are farthest apart become
                // the outer pair (Maxi, Maxj). Every bar's distance from Maxi is measured along a
                // line across the group, the bars are sorted by it, and the group is either kept
                // as one tapered set or left as separate bars.
                foreach (var pair in unsortedList)
                {
                    var maxDist = new MaxDistanceData();
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        for (int j = 0; j < pair.Value.Count; j++)
                        {
                            if (i != j)
                            {
                                var min = new List<double>
                                {
                                    T3D.Distance.PointToPoint(usefulReinforcements[pair.Value[i]].RebarPositions[0].First(),usefulReinforcements[pair.Value[j]].RebarPositions[0].First()),
                                    T3D.Distance.PointToPoint(usefulReinforcements[pair.Value[i]].RebarPositions[0].Last(),usefulReinforcements[pair.Value[j]].RebarPositions[0].First()),
                                    T3D.Distance.PointToPoint(usefulReinforcements[pair.Value[i]].RebarPositions[0].First(),usefulReinforcements[pair.Value[j]].RebarPositions[0].Last()),
                                    T3D.Distance.PointToPoint(usefulReinforcements[pair.Value[i]].RebarPositions[0].Last(),usefulReinforcements[pair.Value[j]].RebarPositions[0].Last()),
                                }.Min();
                                if (min > maxDist.MaxDistance)
                                {
                                    maxDist = new MaxDistanceData(i, j, min);
                                }
                            }
                        }
                    }

                    var distanceDict = new Dictionary<int, double>();
                    bool notAPlane = false;
                    // Stirrups: the line is the normal of Maxi's plane, and each distance is
                    // measured to where that line meets another stirrup's plane.
                    if (usefulReinforcements[pair.Value[maxDist.Maxi]].RebarPositions[0].Count > 2)
                    {
                        //Foglalkozás esetén (ez a legvalószínűbb) a stýrpok a felső és alsó foglalkozás között különböző síkokon is lehetnek,
                        //ilyenkor a végén a fentebbi szortírozás alapján fognak hozzáadódni a rendformához. Sorrend szerinti tapered-ed értelmezhetővé válik

                        var perpLine = PerpendicularLineToPlane(PlaneOfStirrup(usefulReinforcements[pair.Value[maxDist.Maxi]].RebarPositions[0]));
                        for (int i = 0; i < pair.Value.Count; i++)
                        {
                            var plane = PlaneOfStirrup(usefulReinforcements[pair.Value[i]].RebarPositions[0]);
                            var intersection = T3D.Intersection.LineToPlane(perpLine, plane);
                            var dist = T3D.Distance.PointToPoint(usefulReinforcements[pair.Value[maxDist.Maxi]].RebarPositions[0][0], intersection);
                            distanceDict.Add(pair.Value[i], dist);
                        }
                    }
                    else
                    {

                        // Straight bars: the line lies in the plane of the two outer bars and is
                        // perpendicular to Maxi. Any exception while building it marks the group
                        // as not tapered.
                        var longLine = new T3D.Line(usefulReinforcements[pair.Value[maxDist.Maxi]].RebarPositions[0][0], usefulReinforcements[pair.Value[maxDist.Maxi]].DirectionVector);
                        var perpLine = new T3D.Line();
                        try
                        {
                            var plane = PlaneOfLongitudinalRebars(usefulReinforcements[pair.Value[maxDist.Maxi]].RebarPositions.First(), usefulReinforcements[pair.Value[maxDist.Maxj]].RebarPositions.First());
                            perpLine = PerpendicularLineToLineInPlane(longLine, plane);
                        }
                        catch (Exception)
                        {
                            notAPlane = true;
                        }

                        for (int i = 0; i < pair.Value.Count && !notAPlane; i++)
                        {
                            var longLine2 = new T3D.Line(usefulReinforcements[pair.Value[i]].RebarPositions[0].First(), usefulReinforcements[pair.Value[i]].RebarPositions[0].Last());
                            var actualIntersection = T3D.Intersection.LineToLine(perpLine, longLine2).StartPoint;
                            var dist = T3D.Distance.PointToPoint(usefulReinforcements[pair.Value[maxDist.Maxi]].RebarPositions[0][0], actualIntersection);
                            distanceDict.Add(pair.Value[i], dist);
                        }
                    }
                    var orderedDistances = from entry in distanceDict orderby entry.Value select entry;
                    var sortedIndexes = new List<int>();
                    foreach (var item in orderedDistances)
                    {
                        sortedIndexes.Add(item.Key);
                    }
                    // If two neighbours are at least the longer bar's length apart at either end,
                    // the group is not treated as one set and is left as separate bars.
                    for (int i = 0; i < sortedIndexes.Count - 1 && !notAPlane; i++)
                    {
                        var a1 = usefulReinforcements[sortedIndexes[i]].RebarPositions[0].First();
                        var a2 = usefulReinforcements[sortedIndexes[i]].RebarPositions[0].Last();
                        var b1 = usefulReinforcements[sortedIndexes[i + 1]].RebarPositions[0].First();
                        var b2 = usefulReinforcements[sortedIndexes[i + 1]].RebarPositions[0].Last();
                        var longerBarLength = Math.Max(T3D.Distance.PointToPoint(a1, a2), T3D.Distance.PointToPoint(b1, b2));
                        if (T3D.Distance.PointToPoint(a1, b1) >= longerBarLength && T3D.Distance.PointToPoint(a1, b2) >= longerBarLength ||
                        T3D.Distance.PointToPoint(a2, b1) >= longerBarLength && T3D.Distance.PointToPoint(a2, b2) >= longerBarLength)
                        {
                            notAPlane = true;
                            break;
                        }
                    }
                    if (notAPlane)
                    {
                        notTapered.Add(pair.Key);
                    }
                    else
                    {
                        // Walks the sorted bars and records a bar wherever the step to the next
                        // one changes, in its start or end offset, by more than 0.01; these bars
                        // are the shape breakpoints. Single-bar groups were removed earlier, so at
                        // least two sorted bars exist.
                        var xDirection = new T3D.Vector(usefulReinforcements[sortedIndexes[1]].RebarPositions[0].First() - usefulReinforcements[sortedIndexes[0]].RebarPositions[0].First());
                        var xDirectionEnd = new T3D.Vector(usefulReinforcements[sortedIndexes[1]].RebarPositions[0].Last() - usefulReinforcements[sortedIndexes[0]].RebarPositions[0].Last());
                        var filteredSortedIndexes = new List<int>();
                        for (int i = 2; i < sortedIndexes.Count; i++)
                        {
                            var currentXDirection = new T3D.Vector(usefulReinforcements[sortedIndexes[i]].RebarPositions[0].First() - usefulReinforcements[sortedIndexes[i - 1]].RebarPositions[0].First());
                            var currentXDirectionEnd = new T3D.Vector(usefulReinforcements[sortedIndexes[i]].RebarPositions[0].Last() - usefulReinforcements[sortedIndexes[i - 1]].RebarPositions[0].Last());
                            if (!xDirection.CloseEnough(currentXDirection, 0.01) || !xDirectionEnd.CloseEnough(currentXDirectionEnd, 0.01))
                            {
                                filteredSortedIndexes.Add(sortedIndexes[i - 1]);
                                xDirection = currentXDirection;
                                xDirectionEnd = currentXDirectionEnd;
                            }
                        }

                        // The tapered shapes are the first outer bar, then the breakpoints without
                        // near-duplicates, then the second outer bar.
                        var taperedRebars = new List<List<TSM.ContourPoint>>();
                        taperedRebars.Add(usefulReinforcements[pair.Value[maxDist.Maxi]].RebarPositions[0]);
                        foreach (var index in filteredSortedIndexes)
                        {
                            if (!taperedRebars.Any(x => x.CloseEnough(usefulReinforcements[index].RebarPositions[0], 0.01)))
                            {
                                taperedRebars.Add(usefulReinforcements[index].RebarPositions[0]);
                            }
                        }
                        taperedRebars.Add(usefulReinforcements[pair.Value[maxDist.Maxj]].RebarPositions[0]);

                        // Reverses any shape whose direction differs from the first shape's, so
                        // every shape runs the same way.
                        var xDirectionReference = new T3D.Vector(taperedRebars[0].Last() - (T3D.Point)taperedRebars[0].First()).GetNormal();
                        for (int i = 1; i < taperedRebars.Count; i++)
                        {
                            var xDirTapered = new T3D.Vector(taperedRebars[i].Last() - (T3D.Point)taperedRebars[i].First()).GetNormal();
                            if (!xDirectionReference.CloseEnough(xDirTapered))
                            {
                                var reversedPoints = new List<TSM.ContourPoint>();
                                for (int j = taperedRebars[i].Count - 1; j >= 0; j--)
                                {
                                    reversedPoints.Add(taperedRebars[i][j]);
                                }
                                taperedRebars[i] = reversedPoints;
                            }
                        }


                        // The group becomes one tapered entry that holds the shapes and every
                        // sorted placement.
                        usefulReinforcements.Add(new UsefulTaperedRebarGroupImport(pair.Key.ElemIndex, usefulReinforcements[pair.Value[maxDist.Maxi]].ElemType, pair.Key.Diameter, usefulReinforcements[pair.Value[maxDist.Maxi]].RepresentationId, taperedRebars, pair.Key.IsTopReinforcement));
                        usefulReinforcements.Last().SetMaterialGrade(usefulReinforcements[pair.Value[maxDist.Maxi]].MaterialGrade);


                        for (int i = 0; i < sortedIndexes.Count; i++)
                        {
                            usefulReinforcements.Last().AddRebarPosition(usefulReinforcements[sortedIndexes[i]].RebarPositions[0]);
                        }
                    }
                }

                // Groups not treated as tapered keep their bars as individual entries.
                foreach (var item in notTapered)
                {
                    unsortedList.Remove(item);
                }

                var indexesToRemove = new List<int>();

                foreach (var pair in unsortedList)
                {
                    foreach (var index in pair.Value)
                    {
                        indexesToRemove.Add(index);
                    }
                }

                // Indexes of grouped bars are removed in descending order, so each removal leaves
                // the smaller indexes still to be removed valid.
                indexesToRemove.Sort(new Comparison<int>((x, y) => y.CompareTo(x)));

                foreach (var item in indexesToRemove)
                {
                    usefulReinforcements.RemoveAt(item);
                }



                // Each entry is attached to the element whose ElementId equals the record's
                // element index. If no element is found, the exception is swallowed and that entry
                // is dropped.
                foreach (var item in usefulReinforcements)
                {
                    try
                    {
                        if (reinforcement.ElemType == ElementType.Linear)
                        {
                            linearElements.Find(x => x.ElementId == reinforcement.ElemIndex).Reinforcements.Add(item);
                        }
                        else
                        {
                            regionElements.Find(x => x.ElementId == reinforcement.ElemIndex).Reinforcements.Add(item);
                        }

                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Plane through the first bar's start, the second bar's start and the first bar's end; the
        /// arc is built only to get the normal of those three points. The caller catches any
        /// exception raised here.
        /// </summary>
        private static T3D.GeometricPlane PlaneOfLongitudinalRebars(List<TSM.ContourPoint> rebar1, List<TSM.ContourPoint> rebar2)
        {
            var arc1 = new T3D.Arc(rebar1.First(), rebar2.First(), rebar1.Last());

            return new T3D.GeometricPlane(rebar1.First(), arc1.Normal.GetNormal());
        }

        /// <summary>
        /// Plane of a stirrup, from its first three contour points.
        /// </summary>
        private static T3D.GeometricPlane PlaneOfStirrup(List<TSM.ContourPoint> rebar)
        {
            var arc1 = new T3D.Arc(rebar[0], rebar[2], rebar[1]);
            return new T3D.GeometricPlane(rebar[0], arc1.Normal.GetNormal());
        }

        /// <summary>
        /// Line through the plane's origin along its normal.
        /// </summary>
        private static T3D.Line PerpendicularLineToPlane(T3D.GeometricPlane plane)
        {
            return new T3D.Line(plane.Origin, plane.Normal);
        }

        /// <summary>
        /// The cross product of the line direction and the plane normal lies in the plane and is
        /// perpendicular to the line; the new line runs through the plane origin.
        /// </summary>
        private static T3D.Line PerpendicularLineToLineInPlane(T3D.Line line, T3D.GeometricPlane plane)
        {
            var directionInPlane = line.Direction.Cross(plane.Normal).GetNormal();
            return new T3D.Line(plane.Origin, directionInPlane);
        }

        /// <summary>
        /// Writes the material file into the files folder, then imports it into the catalog.
        /// </summary>
        private void InsertMaterials()
        {
            GenerateMaterialFile();
            new TSC.CatalogHandler().ImportMaterialItems(Constants.FilesDir);
        }

        /// <summary>
        /// Writes the profile file, then runs the catalog import from that folder in two steps.
        /// </summary>
        private void InsertProfiles()
        {


            GenerateProfileFile();
            var catHandler = new Tekla.Structures.CatalogInternal.ConflictHandler();

            //Azért csináltam kézzel ezt, hogy az összerendelt profilok csatolva legyenek
            catHandler.dotInitializeImportProfilesFromFolder(Constants.FilesDir);
            catHandler.dotFinalizeImportProfilesFromFolder();
        }

        /// <summary>
        /// Writes only profiles not yet in the catalog, skipping the placeholder at 0. The file
        /// uses Windows-1252 encoding and a version 3 header, with a blank line before each record.
        /// </summary>
        private void GenerateProfileFile()
        {
            using (StreamWriter sw = new StreamWriter(Constants.FilesDir + "\\" + Constants.ProfileFileName, false, System.Text.Encoding.GetEncoding(1252)))
            {
                sw.WriteLine("PROFILE DATABASE EXPORT VERSION = 3");
                for (int i = 1; i < profiles.Count; i++)
                {
                    TSC.ProfileItem prof = Utils.GetProfile(profiles[i].Name);
                    if (Utils.IsProfileEmpty(prof))
                    {
                        sw.WriteLine("");
                        profiles[i].WriteDataToLisFile(sw);
                    }
                }
            }
        }

        /// <summary>
        /// Skipping the placeholder, each material marked for creation is either updated in place,
        /// when the catalog already has that name, or written to the file for import. Modulus of
        /// elasticity is multiplied by 1000, so 30 is stored as 30000, and one density is used for
        /// both profile and plate density.
        /// </summary>
        private void GenerateMaterialFile()
        {
            using (StreamWriter sw = new StreamWriter(Constants.FilesDir + "\\" + Constants.MaterialFileName, false, System.Text.Encoding.GetEncoding(1252)))
            {
                sw.WriteLine("MATERIAL DATABASE EXPORT VERSION = 1");
                for (int i = 1; i < materials.Count; i++)
                {
                    if (materials[i].CreateMaterial)
                    {
                        if (Utils.MaterialNameExists(materials[i].Name))
                        {
                            var original = new TSC.MaterialItem();
                            original.Select(materials[i].Name);
                            original.ProfileDensity = materials[i].Density;
                            original.PlateDensity = materials[i].Density;
                            original.ModulusOfElasticity = materials[i].ModulusOfElasticity * 1000;
                            original.PoissonsRatio = materials[i].PoissonRatio;
                            original.ThermalDilatation = materials[i].ThermalDilatation;
                            original.Modify();
                        }
                        else
                        {
                            sw.WriteLine("");
                            materials[i].WriteDataToLisFile(sw);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the files folder only when it does not exist yet.
        /// </summary>
        private static void CreateTempDir()
        {
            if (!Directory.Exists(Constants.FilesDir))
            {
                Directory.CreateDirectory(Constants.FilesDir);
            }
        }

        /// <summary>
        /// Must run before Import, because it reads the header through PreRead. A missing file
        /// returns false without a message; a foreign format or a newer file version shows an error
        /// and returns false.
        /// </summary>
        internal bool ValidateFile()
        {
            if (!File.Exists(filename))
            {
                return false;
            }
            switch (PreRead())
            {
                case ImportedFileStatus.Ok:
                    return true;
                case ImportedFileStatus.NotTekla:
                    Utils.ShowErrorMessage("Incorrect file format!", "Error");
                    break;
                case ImportedFileStatus.LaterFileVersion:
                    Utils.ShowErrorMessage("Incorrect file version!\nPlease update the Tekla Interface plugin.", "Error");
                    break;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Reads the file version, a format marker that must be 1, the project info, the quantities
        /// and the workflow records. Any exception, such as a truncated file, reports NotTekla. The
        /// reader is not disposed, so fs stays open at the position where Import continues.
        /// </summary>
        private ImportedFileStatus PreRead()
        {
            try
            {
                BinaryReader br = new BinaryReader(fs, System.Text.Encoding.Unicode);
                //ALAPADATOK
                fileVersion = br.ReadInt32();
                // Files newer than the supported version are rejected before anything else is
                // read.
                if (fileVersion > Constants.FileVersionATE)
                {
                    return ImportedFileStatus.LaterFileVersion;
                }
                if (br.ReadInt32() != 1)
                {
                    return ImportedFileStatus.NotTekla;
                }
                ProjectInfo.ReadData(br);

                //MENNYISÉGEK
                quantities.ReadData(br);
                ReadWorkflowGuids(br);
            }
            catch (Exception)
            {
                return ImportedFileStatus.NotTekla;
            }
            return ImportedFileStatus.Ok;
        }

        /// <summary>
        /// Each record is a GUID string, an element type, then a count and that many element
        /// indexes. From file version 6 the type is a byte; older files store a boolean where true
        /// means Member.
        /// </summary>
        private void ReadWorkflowGuids(BinaryReader br)
        {
            uint guidCount = br.ReadUInt32();
            for (int i = 0; i < guidCount; i++)
            {
                String guid = Utils.ReadStr(br);
                WorkflowElementType elementType;
                if (fileVersion >= 6)
                {
                    elementType = (WorkflowElementType)br.ReadByte();
                }
                else
                {
                    elementType = br.ReadBoolean() ? WorkflowElementType.Member : WorkflowElementType.Domain;
                }

                WorkflowRec rec = new WorkflowRec()
                {
                    GUID = guid,
                    elemType = elementType,
                    indexes = new List<uint>()
                };

                uint listCount = br.ReadUInt32();

                for (int i2 = 0; i2 < listCount; i2++)
                {
                    rec.indexes.Add(br.ReadUInt32());
                }

                workflowData.Add(rec);
            }
        }

        /// <summary>
        /// Reads the count, then that many points into positions 1 to count, after the placeholder
        /// at 0.
        /// </summary>
        private void ReadVertices(BinaryReader br)
        {
            int vertexCount = br.ReadInt32();

            vertices.Add(new T3D.Point(0, 0, 0));

            for (int i = 1; i < vertexCount + 1; i++)
            {
                vertices.Add(Utils.ReadPoint(br));
            }
        }

        private void ReadLines(BinaryReader br)
        {
            int lineCount = br.ReadInt32();

            lines.Add(new T3D.LineSegment(new T3D.Point(0, 0, 0), new T3D.Point(0, 0, 1)));

            for (int i = 1; i < lineCount + 1; i++)
            {
                lines.Add(Utils.ReadCurve(br, vertices));
            }
        }

        private void ReadLevels(BinaryReader br)
        {
            var levelCount = br.ReadInt32();

            // A placeholder at elevation 0 keeps level indexes 1-based.
            levels.Add(new TeklaApiDLL.Level { Elevation = 0, Name = "", UniqueId = "0", Id = 0 });
            for (int i = 1; i < levelCount + 1; i++)
            {
                String name = Utils.ReadStr(br);
                double elevation = br.ReadDouble();
                var id = br.ReadInt32();
                // Each level record is a name, an elevation and an integer id; the id also becomes
                // the string UniqueId.
                levels.Add(new TeklaApiDLL.Level { Elevation = elevation, Name = name, UniqueId = id.ToString(), Id = id});
            }
        }

        private void ReadSections(BinaryReader br)
        {
            int sectionCount = br.ReadInt32();

            profiles.Add(new ProfileImport());
            for (int i = 1; i < sectionCount + 1; i++)
            {
                var prof = new ProfileImport();
                prof.ReadData(br);
                profiles.Add(prof);
            }
        }

        private void ReadMaterials(BinaryReader br)
        {
            int materialCount = br.ReadInt32();

            materials.Add(new MaterialImport(materialRecognitionData));
            for (int i = 1; i < materialCount + 1; i++)
            {
                var mat = new MaterialImport(materialRecognitionData);
                mat.ReadData(br, i);
                materials.Add(mat);
            }
        }

        /// <summary>
        /// Every element is read, even if it is not imported, so the stream stays aligned. i is the
        /// element's position in the file, which is what the workflow records list; First throws if
        /// no Member record lists it, and that aborts Import.
        /// </summary>
        private void ReadStructuralElements(BinaryReader br)
        {
            int elementCount = br.ReadInt32();

            for (int i = 0; i < elementCount; i++)
            {
                var linearElement = new LinearElementImport(this.editingTolerance);
                linearElement.ReadData(br, vertices, profiles, fileVersion);
                if (importables.Contains(linearElement.ImportableType))
                {
                    linearElement.WorkflowGuid = workflowData.First(x => x.elemType == WorkflowElementType.Member && x.indexes.Contains((uint)i)).GUID;
                    linearElements.Add(linearElement);
                }
            }
        }

        /// <summary>
        /// Works like ReadStructuralElements, but matches against Domain workflow records.
        /// </summary>
        private void ReadRegions(BinaryReader br)
        {
            int regionCount = br.ReadInt32();

            for (int i = 0; i < regionCount; i++)
            {
                var regionElement = new RegionElementImport(this.editingTolerance);
                regionElement.ReadData(br, fileVersion);
                if (importables.Contains(regionElement.ImportableType))
                {
                    regionElement.WorkflowGuid = workflowData.First(x => x.elemType == WorkflowElementType.Domain && x.indexes.Contains((uint)i)).GUID;
                    regionElements.Add(regionElement);
                }
            }
        }

        /// <summary>
        /// Every support record is read. A support is kept only when supports are importable and
        /// its type is one of the listed types.
        /// </summary>
        private void ReadSupports(BinaryReader br)
        {
            var supportCount = br.ReadInt32();
            for (int i = 0; i < supportCount; i++)
            {
                var supp = new SupportElementImport();
                supp.ReadData(br, fileVersion);
                if (importables.Contains(Importable.Supports))
                {
                    var types = new List<SupportTypeImport>
                    {
                        SupportTypeImport.Cspt_Elrelativ,
                        SupportTypeImport.Cspt_Glob,
                        SupportTypeImport.Cspt_Referencia,
                        SupportTypeImport.Cspt_Rudlok,
                        SupportTypeImport.Cspt_Trieder,
                        SupportTypeImport.Elmenti_Glob,
                        SupportTypeImport.Elmenti_lok
                    };
                    if (types.Contains(supp.SupportType))
                    {
                        supportElements.Add(supp);
                    }
                }
            }
        }

        /// <summary>
        /// When the count is nonzero, an extra 64-bit value comes before the records and is read so
        /// the stream reaches them. Records are read even when reinforcement is not selected.
        /// </summary>
        private void ReadReinforcement(BinaryReader br)
        {
            int reinforcementCount = br.ReadInt32();

            if (reinforcementCount != 0)
            {
                var globalStuff = br.ReadInt64();
            }
            for (int i = 0; i < reinforcementCount; i++)
            {
                var reinforcementFull = new ReinforcementImportFull();
                reinforcementFull.ReadData(br);
                if (importables.Contains(Importable.Reinforcement))
                {
                    reinforcements.Add(reinforcementFull);
                }
            }
        }

        /// <summary>
        /// Reads each hinge, resolving its curve against the vertex list.
        /// </summary>
        private void ReadEdgeHinges(BinaryReader br)
        {
            var edgeHingeCount = br.ReadInt32();
            edgeHingeElements = new List<EdgeHingeImport>();

            for (int i = 0; i < edgeHingeCount; i++)
            {
                var edgeHingeData = new EdgeHingeImport();
                edgeHingeData.ReadData(br, vertices);
                edgeHingeElements.Add(edgeHingeData);
            }
        }

        /// <summary>
        /// A second call does nothing. Import may already have closed the stream through its
        /// BinaryReader.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Straight or curved axis, as decided by DetermineAxisType for bars and curves.
        /// </summary>
        enum AxisType
        {
            Linear,
            Curve
        }
    }
}
