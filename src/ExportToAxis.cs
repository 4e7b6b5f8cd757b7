/*
 * Reads one named Tekla Structures analysis model and collects its elements, nodes, supports, edge
 * hinges, node links, load cases, combinations and decomposed loads into export objects, then
 * writes them to one binary file in a fixed section order. The constructor picks the analysis
 * model and builds levels from a grid. Export then gives duplicate workflow GUIDs on parts new
 * values and runs the Get steps, which fill shared lists and dictionaries that later steps read.
 * It asks the user to confirm materials, writes the file and commits model changes. Each section
 * is built in a reused MemoryStream and copied to the FileStream, and per-record sections put a
 * 64-bit payload length ahead of each record's bytes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Tekla.Structures;
using Tekla.Structures.Analysis;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Model;

namespace TeklaApiDLL
{

    /// <summary>
    /// Holds the gathered data for one export run. Export appends to the collections without
    /// clearing them first, and the instance reports progress only through the worker passed to
    /// Export.
    /// </summary>
    internal class ExportToAxis
    {
        private string filename;

        private Tekla.Structures.Model.Model model = new Tekla.Structures.Model.Model();
        private Tekla.Structures.Analysis.Analysis analysis = new Tekla.Structures.Analysis.Analysis();

        /// <summary>
        /// Set by SelectAnalysisModel in the constructor; every Get step and the decomposed-load
        /// queries in GetLoads read from this model.
        /// </summary>
        private Tekla.Structures.Analysis.AnalysisModel analModel;
        /// <summary>
        /// Filled by GetProjectData and written last in the header section.
        /// </summary>
        private ProjectInfo projectData;
        /// <summary>
        /// Built from a grid in the constructor, before Export runs, so it exists for every data
        /// object built in the Get steps; it is also written as the Levels section.
        /// </summary>
        private LevelsData levelsData;
        private MaterialRecognitionData materialRecognitionData;
       
        /// <summary>
        /// Holds LinearElementData, RegionData and BrepData objects, the only types added here; the
        /// list order is the order in which they are written to the StructuralModels section and
        /// the GUID table.
        /// </summary>
        private List<ElementData> structuralElements = new List<ElementData>();
        /// <summary>
        /// Despite its name it holds every node of the analysis model, keyed by node ID;
        /// GetSupports, the node loads in GetLoads and WritePoints all read it, so GetPoints must
        /// run before them.
        /// </summary>
        private Dictionary<int, AnalysisNode> pointsOfStructuralElements = new Dictionary<int, AnalysisNode>();
        /// <summary>
        /// Bars, members and areas come only from POINT-type parts in GetStructuralElements;
        /// GetLoads searches the bar and member lists by ID to place loads.
        /// </summary>
        private List<AnalysisBar> analysisBars = new List<AnalysisBar>();
        private List<AnalysisMember> analysisMembers = new List<AnalysisMember>();
        private List<AnalysisArea> analysisAreas = new List<AnalysisArea>();
        /// <summary>
        /// Maps an analysis member ID to the analysis part ID of the member's father part; handed
        /// to every LoadActionLine.
        /// </summary>
        private Dictionary<int, int> memberIdToAnalysisIdMap = new Dictionary<int, int>();

        private List<LoadCombination> loadCombinations = new List<LoadCombination>();
        /// <summary>
        /// Keyed by the integer value of the load's AnalysisObjectEnum type; a type with no loads
        /// gets no entry, which is why GetLoads checks ContainsKey before each pass.
        /// </summary>
        private Dictionary<int, List<Tekla.Structures.Analysis.AnalysisDecomposedLoad>> decomposedLoads = new Dictionary<int, List<AnalysisDecomposedLoad>>();
        /// <summary>
        /// Keyed by the Tekla load group ID, while each LoadCase carries its own sequential export
        /// id starting at 1.
        /// </summary>
        private Dictionary<int, LoadCase> loadCases = new Dictionary<int, LoadCase>();

        private List<LinkData> nodeLinks = new List<LinkData>();
        private List<SupportData> supports = new List<SupportData>();
        private List<EdgeHingeData> edgeHinges = new List<EdgeHingeData>();

        private TargetVersion targetVersion;
        private bool workflowCompatible = true;

        /// <summary>
        /// fullProgress is set in GetStructuralElements before any progress is reported;
        /// currentProgress accumulates the units reported since.
        /// </summary>
        private BackgroundWorker exportWorker;
        private int fullProgress;
        private int currentProgress;

        /// <summary>
        /// Levels are prepared here rather than in Export because the Get steps pass levelsData
        /// into each data object they create.
        /// </summary>
        internal ExportToAxis(string filename, string analysisModelName, string targetVersion, bool workflowCompatible)
        {
            this.filename = filename;
            this.workflowCompatible = workflowCompatible;
            this.targetVersion = ConvertToTargetVersion(targetVersion);
            this.materialRecognitionData = new MaterialRecognitionData(Constants.GetMaterialRecognitionFilePath());

            SelectAnalysisModel(analysisModelName);
            SetupLevels();
        }
        private TargetVersion ConvertToTargetVersion(string targetVersion)
        {
            // Any string other than the four recognised ones, including null, falls back to X8,
            // the same result as the explicit X8 string. Export compares the result with >=
            // against X6, so this choice also decides whether edge hinges are written.
            if (targetVersion == "AxisVM X5")
                return TargetVersion.X5;
            else if (targetVersion == "AxisVM X6")
                return TargetVersion.X6;
            else if (targetVersion == "AxisVM X7")
                return TargetVersion.X7;
            else if (targetVersion == "AxisVM X8")
                return TargetVersion.X8;
            else
                return TargetVersion.X8;
        }

        private void SelectAnalysisModel(string analysisModelName)
        {
            // The loop stops at the first model whose name matches exactly; that model is then
            // made the current selection with Select.
            AnalysisObjectEnumerator enumerator = this.analysis.GetAnalysisObjectSelector().GetAnalysisModels();
            while (enumerator.MoveNext())
            {
                this.analModel = enumerator.Current as AnalysisModel;
                if (this.analModel.AnalysisModelName == analysisModelName)
                {
                    break;
                }
            }

            this.analModel.Select();
        }

        /// <summary>
        /// Adds value units to the running total and reports an integer percentage. With
        /// fullProgress 110 and 55 units done, 55 * 100 / 110 gives 50. ReportProgress needs a
        /// worker created with WorkerReportsProgress set to true.
        /// </summary>
        private void NewProgress(int value)
        {
            currentProgress += value;
            exportWorker.ReportProgress(currentProgress * 100 / fullProgress);
        }

        /// <summary>
        /// Only the first grid returned by the filter is used to build levels; SelectInstances is
        /// turned off before MoveNext is called.
        /// </summary>
        private void SetupLevels()
        {
            //retrieve all z coordinates of grids
            ModelObjectEnumerator enumerator = this.model.GetModelObjectSelector().GetObjectsByFilter(new BinaryFilterExpression(new ObjectFilterExpressions.Type(), NumericOperatorType.IS_EQUAL, new NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum.GRID)));
            enumerator.SelectInstances = false;
            enumerator.MoveNext();

            Grid grid = enumerator.Current as Grid;

            levelsData = new LevelsData(grid);
        }

        /// <summary>
        /// Null project strings are replaced with empty ones, so every string field ends up
        /// non-null; the client, organization and preview fields are always written as empty.
        /// </summary>
        private void GetProjectData()
        {
            Tekla.Structures.Model.ProjectInfo projectInfo = this.model.GetProjectInfo();
            Tekla.Structures.Model.ModelInfo modelInfo = this.model.GetInfo();

            projectData.Address = projectInfo.Address != null ? projectInfo.Address : "";
            projectData.Name = projectInfo.Name != null ? projectInfo.Name : "";
            projectData.ModelName = modelInfo.ModelName != null ? modelInfo.ModelName : "";
            projectData.ClientName = "";
            projectData.EndDate = projectInfo.EndDate != null ? projectInfo.EndDate : "";
            projectData.OrganizationDescription = "";
            projectData.OrganizationName = "";
            // The phase comes from the model info and is stored as its string form.
            projectData.Status = modelInfo.CurrentPhase.ToString();
            projectData.ProjectNumber = projectInfo.ProjectNumber != null ? projectInfo.ProjectNumber : "";
            projectData.PreviewPath = "";
        }

        /// <summary>
        /// Walks every part and keeps the first part seen with a given workflow GUID value. Each
        /// later part holding the same value gets a fresh GUID, and its own Tekla GUID is stored
        /// under a second user property. Modify saves the changes to the part; the database commit
        /// happens at the end of Export, after the file is written.
        /// </summary>
        private void OverwriteDuplicateWorkflowGuids()
        {
            HashSet<string> uniqueGuids = new HashSet<string>();

            ModelObjectEnumerator enumerator = this.model.GetModelObjectSelector().GetObjectsByFilter(
                new BinaryFilterExpression(new ObjectFilterExpressions.Type(), NumericOperatorType.IS_EQUAL, new NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum.PART)));
            while (enumerator.MoveNext())
            {
                Part part = enumerator.Current as Part;
                string axVMGuid = "";
                part.GetUserProperty(Constants.WorkflowGuidName, ref axVMGuid);
                // HashSet.Add returns false when the value is already present, which marks this
                // part as a duplicate.
                if(!uniqueGuids.Add(axVMGuid))
                {
                    part.SetUserProperty(Constants.WorkflowGuidName, Guid.NewGuid().ToString());
                    part.SetUserProperty(Constants.OriginalGuidName, part.Identifier.GUID.ToString());
                    part.Modify();
                }
            }
        }

        /// <summary>
        /// Returns false only when the material dialog is cancelled; in that case no file is
        /// created and CommitChanges is not called, although parts already modified by the GUID
        /// step keep their Modify calls. On success the reported progress is brought to 100
        /// percent.
        /// </summary>
        internal bool Export(BackgroundWorker exportWorker)
        {
            this.exportWorker = exportWorker;

            // This runs before the elements are gathered, so any later step that reads part GUIDs
            // sees the rewritten values.
            OverwriteDuplicateWorkflowGuids();

            GetProjectData();

            // The order of these calls matters. GetLoadCases must precede GetLoadCombinations and
            // GetLoads, which both look cases up. GetPoints must precede GetSupports and GetLoads,
            // which read the node dictionary. GetStructuralElements fills the bar, member and ID
            // maps that GetSupports, GetEdgeHinges and GetLoads use, and it also sets
            // fullProgress.
            GetStructuralElements();
            GetLinks();
            GetPoints();
            GetSupports();
            GetEdgeHinges();
            GetLoadCases();
            GetLoadCombinations();
            GetLoads();

            IEnumerable<ElementData> elementsWithMaterial;
            AllItemsHaveMaterials(out elementsWithMaterial);
            if (!SetMaterials(elementsWithMaterial))
                return false;

            // The file is created only after the material dialog is accepted. Each section is
            // written into the memory stream and then copied to the file, so the file's byte order
            // is the order of these calls.
            using (FileStream fs = File.Create(this.filename, 1024, FileOptions.None))
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms, new UnicodeEncoding()))
            {
                this.WriteHeader(bw);
                FlushAndResetStream(ms, fs);
                this.WritePoints(bw);
                FlushAndResetStream(ms, fs);
                this.WriteLevels(bw);
                FlushAndResetStream(ms, fs);
                this.WriteStructuralModels(bw, fs);
                FlushAndResetStream(ms, fs);
                this.WriteLoads(bw, fs);
                FlushAndResetStream(ms, fs);
                this.WriteLinks(bw, fs);
                FlushAndResetStream(ms, fs);
                // Edge hinges are the only optional section; for targets before X6 the file ends
                // after the Links section.
                if(targetVersion >= TargetVersion.X6)
                {
                    this.WriteEdgeHinges(bw);
                    FlushAndResetStream(ms, fs);
                }
                    
            }

            this.model.CommitChanges();

            NewProgress(fullProgress - currentProgress);
            return true;
        }

        /// <summary>
        /// These values are written as int32 section markers. Header's 0 is written as a literal in
        /// WriteHeader. Supports has no section of its own: it marks each support record inside the
        /// StructuralModels section.
        /// </summary>
        private enum FileSection
        {
            Header = 0,
            Points = 1,
            Levels = 2,
            StructuralModels = 3,
            Supports = 4,
            Loads = 5,
            Links = 6,
            EdgeHinges = 7
        }

        /// <summary>
        /// Builds a lazy query of elements whose IsBrep is false and whose material exists. The
        /// null-conditional check excludes null entries, because a null IsBrep does not equal
        /// false.
        /// </summary>
        private void AllItemsHaveMaterials(out IEnumerable<ElementData> elementsWithMaterial)
        {
            IEnumerable<ElementData> nonBrepElements = this.structuralElements.Where(element => element?.IsBrep == false);
            elementsWithMaterial = nonBrepElements.Where(element => element.MaterialData.MaterialExists);
        }

        /// <summary>
        /// Shows the material dialog over every element. Cancelling returns false and stops the
        /// export. After OK, the first element seen for each material name with a named assigned
        /// material adds one recognition entry; for example, three elements sharing one name add a
        /// single entry taken from the first of them. The updated table is then saved.
        /// </summary>
        private bool SetMaterials(IEnumerable<ElementData> elementsWithMaterial)
        {            
                MaterialSettings materialSettingsDlg = new MaterialSettings(this.GetAvailableCategories(), this.structuralElements);
                materialSettingsDlg.FillListView();
                if (materialSettingsDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }

                //add new items to materialRecognition
                HashSet<string> uniqueMaterialNames = new HashSet<string>();
                foreach (ElementData element in this.structuralElements)
                {
                    // The && short-circuits, so a name is recorded in the set only when the
                    // assigned material has a name; an element without one does not block a later
                    // element with the same name.
                    if (element.MaterialData.AssignedMaterial.Name != null && uniqueMaterialNames.Add(element.MaterialData.Name))
                    {
                        this.materialRecognitionData.AddData(new MaterialRecognition(element.MaterialData.Name, element.MaterialData.AssignedMaterial, element.MaterialData.MatRecType));
                    }
                }

                this.materialRecognitionData.SaveData();            
            return true;
        }

        internal RevitCategory[] GetAvailableCategories()
        {
            // Returns each distinct category once, in order of first appearance, for the material
            // dialog.
            return structuralElements.Select(x => x.Category).Distinct().ToArray();
        }

        /// <summary>
        /// Only parts whose PartType is POINT are processed, and each of them adds one progress
        /// unit. Such a part with bars becomes one linear element per bar. A part with areas
        /// becomes a region if it has at least one loop, and is otherwise dropped. A part with
        /// neither goes through AddBrep. Afterwards every collected member is mapped to the
        /// analysis part of its father.
        /// </summary>
        private void GetStructuralElements()
        {
            Dictionary<int, int> attachedToAndElementIDMap = new Dictionary<int, int>();
            Dictionary<int, int> partIdToAnalysisPartIdMap = new Dictionary<int, int>(); 

            AnalysisObjectEnumerator enumerator = this.analModel.AnalysisParts;
            // The 1.1 factor leaves headroom beyond the part loop for the later steps. For 100
            // parts this gives 110; a model with no parts gets 1, so the percentage is defined.
            fullProgress = Math.Max(1, Convert.ToInt32(enumerator.GetSize() * 1.1));
            while (enumerator.MoveNext())
            {
                AnalysisPart part = enumerator.Current as AnalysisPart;
                if (part.PartType == AnalysisPart.PartTypeEnum.POINT)
                {
                    // A model part ID keeps the first analysis part ID seen for it; later analysis
                    // parts with the same model part are not added to this map.
                    if(!partIdToAnalysisPartIdMap.ContainsKey(part.PartID.ID))
                        partIdToAnalysisPartIdMap.Add(part.PartID.ID, part.ID.ID);

                    if (part.AnalysisBars.Count > 0)
                    {
                        analysisBars.AddRange(part.AnalysisBars);
                        part.AnalysisBars.ForEach(x => analysisMembers.AddRange(x.Members));

                        foreach (AnalysisBar analysisBar in part.AnalysisBars)
                        {
                            LinearElementData linearElementData = new LinearElementData(analysisBar,
                                part, this.model.GetWorkPlaneHandler(), this.levelsData, this.workflowCompatible, this.materialRecognitionData, this.targetVersion, this.model);

                            // When a bar yields brep data, the whole owning model part is passed
                            // to AddBrep and that bar's linear data is discarded.
                            if (linearElementData.IsBrep)
                                AddBrep(part);
                            else
                                this.structuralElements.Add(linearElementData);
                        }
                    }
                    else if (part.AnalysisAreas.Count > 0)
                    {
                        RegionData regionData = new RegionData(part, this.model.GetWorkPlaneHandler(), this.levelsData, this.workflowCompatible, this.materialRecognitionData, this.targetVersion, this.model);
                        // A region with no loops is neither kept nor sent to AddBrep, and its
                        // areas are not added to analysisAreas.
                        if (regionData.LoopCount > 0)
                        {
                            analysisAreas.AddRange(part.AnalysisAreas);
                            this.structuralElements.Add(regionData);
                        }
                    }
                    else
                    {
                        AddBrep(part);
                    }
                    NewProgress(1);
                }
            }

            foreach(AnalysisMember analysisMember in analysisMembers)
            {
                if(!attachedToAndElementIDMap.ContainsKey(analysisMember.ID.ID))
                {
                    // The indexer expects each member's father to be among the POINT parts
                    // recorded above, since only those were added to the map.
                    memberIdToAnalysisIdMap.Add(analysisMember.ID.ID, partIdToAnalysisPartIdMap[analysisMember.FatherObjectID.ID]);
                }
            }
        }

        /// <summary>
        /// Finds the model object behind the analysis part, flattens any component or custom part
        /// into its child parts, and adds a BrepData for each part, except beams of the weld-plane
        /// or weld-polygon type.
        /// </summary>
        private void AddBrep(AnalysisPart analPartOfBrep)
        {
            List<Part> parts = new List<Part>();
            ProcessStructuralElement(this.model.SelectModelObject(analPartOfBrep.PartID), parts);
            foreach (var part in parts)
            {
                // A non-beam part is always kept; a beam is kept only if its type is neither of
                // the two weld types.
                if(!(part is Beam) || (!((part as Beam).Type is Beam.BeamTypeEnum.BEAM_TYPE_WELD_PLANE || (part as Beam).Type is Beam.BeamTypeEnum.BEAM_TYPE_WELD_POLYGON)))
                    this.structuralElements.Add(new BrepData(part, this.model.GetWorkPlaneHandler(), this.levelsData, this.workflowCompatible, this.materialRecognitionData));
            }
        }
        
        private void ProcessStructuralElement(ModelObject modelObject, List<Part> modelParts)
        {
            // Parts are collected directly. Components and custom parts are expanded recursively
            // through their children, so nested components are flattened as well. Any other object
            // type matches no case and adds nothing.
            switch (modelObject) {
                case Part part:
                    {
                        modelParts.Add(part);
                        break;
                    }
                case Tekla.Structures.Model.Component component:
                    {
                        ProcessStructuralElements(component.GetChildren(), modelParts);
                        break;
                    }
                case CustomPart customPart:
                    {
                        ProcessStructuralElements(customPart.GetChildren(), modelParts);
                        break;
                    }
            }
        }

        private void ProcessStructuralElements(ModelObjectEnumerator elementEnum, List<Part> modelParts)
        {
            while (elementEnum.MoveNext())
            {
                ProcessStructuralElement(elementEnum.Current, modelParts);
            }
        }

        private void GetLinks()
        {
            AnalysisObjectEnumerator enumerator = this.analModel.AnalysisNodeLinks;
            while (enumerator.MoveNext())
            {
                AnalysisNodeLink nodeLink = enumerator.Current as AnalysisNodeLink;
                // One LinkData per node link, in enumeration order; these are written later in the
                // Links section.
                this.nodeLinks.Add(new LinkData(nodeLink, this.levelsData, this.targetVersion));
            }
        }

        private void GetLoadCombinations()
        {
            AnalysisObjectEnumerator enumerator = this.analModel.AnalysisLoadCombinations;
            while (enumerator.MoveNext())
            {
                AnalysisLoadCombination loadCombination = enumerator.Current as AnalysisLoadCombination;
                // Each combination receives the loadCases dictionary, which is why GetLoadCases
                // has to run first.
                this.loadCombinations.Add(new LoadCombination(loadCombination, this.loadCases, this.levelsData, this.targetVersion));
            }
        }

        private void GetLoadCases()
        {
            AnalysisObjectEnumerator enumerator = this.analModel.AnalysisLoadGroups;
            // Export ids run from 1 in enumeration order, independent of the Tekla group IDs;
            // groups enumerated with IDs 57, 12 and 90 get ids 1, 2 and 3.
            int loadCaseId = 1;
            while (enumerator.MoveNext())
            {
                AnalysisLoadGroup loadGroup = enumerator.Current as AnalysisLoadGroup;
                this.loadCases.Add(loadGroup.ID.ID, new LoadCase(loadGroup, loadCaseId, this.levelsData, this.targetVersion));
                loadCaseId++;
            }
        }

        /// <summary>
        /// A region whose area support type is not NONE adds a linear support for each polygon
        /// edge, on the outline and on every hole, when both end nodes have at least one supported
        /// direction. Afterwards every supported node in the whole model adds a nodal support, so a
        /// node on a supported edge also yields a nodal support.
        /// </summary>
        private void GetSupports()
        {
            foreach (ElementData element in this.structuralElements)
            {
                if (element is RegionData && element.AnalysisPart.AnalysisPartAreaAttributes.AreaSupportType != AnalysisPartAreaAttributes.AreaSupportTypeEnum.NONE)
                {
                    foreach (AnalysisArea analArea in element.AnalysisPart.AnalysisAreas)
                    {
                        // This loop covers edges i to i+1. For four positions it checks 0-1, 1-2
                        // and 2-3; the closing edge 3-0 is checked separately below.
                        for (int i = 0; i < analArea.Area.Positions.Count - 1; i++)
                        {
                            if (analArea.Area.Positions[i].Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                            {
                                if (analArea.Area.Positions[i + 1].Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                                {
                                    this.supports.Add(new LinearSupportData(analArea.Area.Positions[i].Node, analArea.Area.Positions[i + 1].Node, this.levelsData, this.targetVersion));
                                }
                            }
                        }

                        // This is the closing edge from the last position back to the first, which
                        // completes the polygon loop.
                        if (analArea.Area.Positions.Last().Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                        {
                            if (analArea.Area.Positions.First().Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                            {
                                this.supports.Add(new LinearSupportData(analArea.Area.Positions.Last().Node, analArea.Area.Positions.First().Node, this.levelsData, this.targetVersion));
                            }
                        }

                        // Holes follow the same rule as the outline: open edges first, then the
                        // closing edge.
                        foreach (AnalysisAreaPolygon hole in analArea.AreaHoles)
                        {
                            for (int i = 0; i < hole.Positions.Count - 1; i++)
                            {
                                if (hole.Positions[i].Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                                {
                                    if (hole.Positions[i + 1].Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                                    {
                                        this.supports.Add(new LinearSupportData(hole.Positions[i].Node, hole.Positions[i + 1].Node, this.levelsData, this.targetVersion));
                                    }
                                }
                            }

                            if (hole.Positions.Last().Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                            {
                                if (hole.Positions.First().Node.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                                {
                                    this.supports.Add(new LinearSupportData(hole.Positions.Last().Node, hole.Positions.First().Node, this.levelsData, this.targetVersion));
                                }
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<int, AnalysisNode> node in this.pointsOfStructuralElements)
            {
                if (node.Value.Support.Support.Any(x => x != AnalysisSupport.SupportEnum.NONE))
                {
                    this.supports.Add(new NodalSupportData(node.Value, this.levelsData, this.targetVersion));
                }
            }
        }

        /// <summary>
        /// Copies the edge hinges of every region into the list written in the EdgeHinges section;
        /// for targets before X6 they are collected but not written.
        /// </summary>
        private void GetEdgeHinges()
        {
            foreach (ElementData element in this.structuralElements)
            {
                if (element is RegionData)
                {
                    foreach (EdgeHinge edgeHinge in (element as RegionData).edgeHinges)
                    {
                        this.edgeHinges.Add(new EdgeHingeData(edgeHinge, this.levelsData, this.targetVersion));
                    }
                }
            }
        }

        /// <summary>
        /// Loads every decomposed load of four types from the selected analysis model, grouped by
        /// type. Each load is then turned into a point, line or area action and added to the load
        /// case of its load group, so every load's group must exist in loadCases.
        /// </summary>
        private void GetLoads()
        {
            List<AnalysisObject.AnalysisObjectEnum> analysisLoadTypes = new List<AnalysisObject.AnalysisObjectEnum>();
            analysisLoadTypes.Add(AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_AREA_LOAD);
            analysisLoadTypes.Add(AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_BAR_LOAD);
            analysisLoadTypes.Add(AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_MEMBER_LOAD);
            analysisLoadTypes.Add(AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_NODE_LOAD);

            foreach (AnalysisObject.AnalysisObjectEnum analysisLoadType in analysisLoadTypes)
            {
                List<AnalysisDecomposedLoad> loadList = new List<AnalysisDecomposedLoad>();
                AnalysisObjectEnumerator enumerator = this.analysis.GetAnalysisObjectSelector().GetAllObjectsWithType(analysisLoadType, this.analModel.AnalysisModelName);
                while (enumerator.MoveNext())
                {
                    loadList.Add(enumerator.Current as AnalysisDecomposedLoad);
                }

                if (loadList.Count > 0)
                {
                    this.decomposedLoads.Add((int)analysisLoadType, loadList);
                }
            }

            // Node loads take their position from the node they are attached to, looked up in the
            // node dictionary.
            if (decomposedLoads.ContainsKey((int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_NODE_LOAD))
            {
                foreach (AnalysisDecomposedNodeLoad load in decomposedLoads[(int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_NODE_LOAD])
                {
                    this.loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionPoint(load,
                        this.pointsOfStructuralElements[load.ObjectAttachedToID.ID].Position, this.levelsData, this.targetVersion));
                }
            }

            if (decomposedLoads.ContainsKey((int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_MEMBER_LOAD))
            {
                foreach (AnalysisDecomposedMemberLoad load in decomposedLoads[(int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_MEMBER_LOAD])
                {
                    // Equal start and end distances mean a concentrated load. Its point is found
                    // by passing the bar's first and last node positions and StartDistance to
                    // Utils.GetPointOnLine; a load with both distances at 1500 yields one point at
                    // that distance along the bar.
                    if (load.StartDistance == load.EndDistance)
                    {
                        AnalysisMember analMember = analysisMembers.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                        // When the attached type's name contains MEMBER, the bar is found through
                        // the member's FatherObject2ID; otherwise the attached ID is taken as the
                        // bar's own ID.
                        AnalysisBar analBar = load.ObjectAttachedToType.ToString().Contains("MEMBER") ? analysisBars.Find(x => x.ID.ID == analMember.FatherObject2ID.ID) : analysisBars.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                        Tekla.Structures.Geometry3d.Point pointOnMember = Utils.GetPointOnLine(analBar.Positions.First().Node.Position, analBar.Positions.Last().Node.Position, load.StartDistance);
                        loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionPoint(load, pointOnMember, this.levelsData, this.targetVersion));
                    }
                    else
                    {
                        // A distributed load spans the whole bar from its first to its last node.
                        // If the attached type name contains neither MEMBER nor BAR, both points
                        // stay null.
                        Tekla.Structures.Geometry3d.Point[] points = new Tekla.Structures.Geometry3d.Point[2];

                        if (load.ObjectAttachedToType.ToString().Contains("MEMBER"))
                        {
                            AnalysisMember analMember = analysisMembers.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                            AnalysisBar analBar = analysisBars.Find(x => x.ID.ID == analMember.FatherObject2ID.ID);
                            points[0] = analBar.Positions.First().Node.Position;
                            points[1] = analBar.Positions.Last().Node.Position;
                        }
                        else if(load.ObjectAttachedToType.ToString().Contains("BAR"))
                        {
                            AnalysisBar analBar = analysisBars.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                            points[0] = analBar.Positions.First().Node.Position;
                            points[1] = analBar.Positions.Last().Node.Position;
                        }

                        this.loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionLine(load,
                            points, memberIdToAnalysisIdMap, this.levelsData, this.targetVersion));
                    }
                }
            }

            // Bar loads follow exactly the same rules as the member loads above.
            if (decomposedLoads.ContainsKey((int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_BAR_LOAD))
            {
                foreach (AnalysisDecomposedBarLoad load in decomposedLoads[(int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_BAR_LOAD])
                {
                    if (load.StartDistance == load.EndDistance)
                    {
                        AnalysisMember analMember = analysisMembers.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                        AnalysisBar analBar = load.ObjectAttachedToType.ToString().Contains("MEMBER") ? analysisBars.Find(x => x.ID.ID == analMember.FatherObject2ID.ID) : analysisBars.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                        Tekla.Structures.Geometry3d.Point pointOnMember = Utils.GetPointOnLine(analBar.Positions.First().Node.Position, analBar.Positions.Last().Node.Position, load.StartDistance);
                        loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionPoint(load, pointOnMember, this.levelsData, this.targetVersion));
                    }
                    else
                    {
                        Tekla.Structures.Geometry3d.Point[] points = new Tekla.Structures.Geometry3d.Point[2];

                        if (load.ObjectAttachedToType.ToString().Contains("MEMBER"))
                        {
                            AnalysisMember analMember = analysisMembers.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                            AnalysisBar analBar = analysisBars.Find(x => x.ID.ID == analMember.FatherObject2ID.ID);
                            points[0] = analBar.Positions.First().Node.Position;
                            points[1] = analBar.Positions.Last().Node.Position;
                        }
                        else if (load.ObjectAttachedToType.ToString().Contains("BAR"))
                        {
                            AnalysisBar analBar = analysisBars.Find(x => x.ID.ID == load.ObjectAttachedToID.ID);
                            points[0] = analBar.Positions.First().Node.Position;
                            points[1] = analBar.Positions.Last().Node.Position;
                        }

                        this.loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionLine(load,
                            points, memberIdToAnalysisIdMap, this.levelsData, this.targetVersion));
                    }
                }
            }

            if (decomposedLoads.ContainsKey((int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_AREA_LOAD))
            {
                foreach (AnalysisDecomposedAreaLoad load in decomposedLoads[(int)AnalysisObject.AnalysisObjectEnum.ANALYSIS_DECOMPOSED_AREA_LOAD])
                {
                    // The load type is chosen by its enum name: LINE is checked first, then POINT,
                    // and anything else becomes an area action. A point-type area load uses only
                    // its first position.
                    if (load.AnalysisLoadType.ToString().Contains("LINE"))
                    {
                        this.loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionLine(load,
                            memberIdToAnalysisIdMap, this.levelsData, this.targetVersion));
                    }
                    else if (load.AnalysisLoadType.ToString().Contains("POINT"))
                    {
                        this.loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionPoint(load, load.Positions[0], this.levelsData, this.targetVersion));
                    }
                    else
                    {
                        this.loadCases[load.ModelLoadGroupID.ID].AddAction(new LoadActionArea(load, this.levelsData, this.targetVersion));
                    }
                }
            }
        }

        /// <summary>
        /// Adds every node of the analysis model with its node ID as key; a repeated ID would make
        /// Add throw.
        /// </summary>
        private void GetPoints()
        {
            AnalysisObjectEnumerator enumerator = this.analModel.AnalysisNodes;
            while (enumerator.MoveNext())
            {
                AnalysisNode analNode = enumerator.Current as AnalysisNode;
                this.pointsOfStructuralElements.Add(analNode.ID.ID, analNode);
            }
        }
        
        /// <summary>
        /// One MemoryStream is reused for every section and record. Emptying it after each copy
        /// makes the Length read just after a record is written cover only that record's payload.
        /// </summary>
        private static void FlushAndResetStream(MemoryStream stream, FileStream fileStream)
        {
            stream.WriteTo(fileStream);
            stream.Seek(0, SeekOrigin.Begin);   //zero the position of the stream
            stream.SetLength(0);    //clear the stream
        }

        /// <summary>
        /// BitConverter gives eight bytes for the long in the machine's byte order. The bytes go
        /// straight to the file, so they land after the record marker already copied there and
        /// before the payload still held in the memory stream.
        /// </summary>
        private static void WriteLengthToStream(FileStream fs, long length)
        {
            byte[] bytes = BitConverter.GetBytes(length);
            fs.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The header has no length prefix; it is copied to the file as one block by the flush that
        /// follows it in Export.
        /// </summary>
        private void WriteHeader(BinaryWriter bw)
        {
            bw.Write(0);   //beginning of file section
            bw.Write(16);  //number of bytes for guid return function: GUID
            bw.Write(16);  //number of bytes for guid field: GUIDFIELD
            bw.Write(1);   //major version
            bw.Write(1);   //minor version
            bw.Write(true);   //use model set
            // A version string shorter than four characters makes Substring throw, and four
            // leading characters that are not digits make Parse throw.
            bw.Write(Int32.Parse(TeklaStructuresInfo.GetCurrentProgramVersion().Substring(0, 4)));    //Tekla year version
            bw.Write(false);   //translate names and descriptions
            bw.Write(workflowCompatible);

            // The GUID table follows the header flags, and the project data comes after it.
            WriteWorkflowGuids(bw);

            this.projectData.WriteData(bw);
        }

        /// <summary>
        /// With workflowCompatible on and ten elements of which three are breps, this writes a
        /// count of 7 and then seven records; with it off, it writes only 0. Each record has the
        /// element id, its GUID and a flag that is true for linear elements and false for regions.
        /// </summary>
        private void WriteWorkflowGuids(BinaryWriter bw)
        {
            int elementCount = workflowCompatible ? structuralElements.Count(x => !(x is BrepData)) : 0;
            bw.Write(elementCount);

            if (!workflowCompatible)
                return;

            foreach (var element in structuralElements.Where(x => !(x is BrepData)))
            {
                Utils.WriteStr(element.Id, bw);
                Utils.WriteStr(element.Guid, bw);
                bw.Write(element is LinearElementData);
            }
        }

        /// <summary>
        /// Node ids in the file run from 1 by position in the dictionary enumeration, not from the
        /// analysis node IDs.
        /// </summary>
        private void WritePoints(BinaryWriter bw)
        {
            bw.Write((int)FileSection.Points);
            bw.Write(pointsOfStructuralElements.Count);
            int nodeId = 1;
            foreach (AnalysisNode analNode in pointsOfStructuralElements.Values)
            {
                Tekla.Structures.Geometry3d.Vector nodePoint = analNode.Position;
                Utils.WritePoint(nodePoint, bw);
                Utils.WriteIntPoint(nodePoint, bw);
                bw.Write(nodeId);
                nodeId++; 
            }
        }
        /// <summary>
        /// Edge hinges are written as one block without length prefixes.
        /// </summary>
        private void WriteEdgeHinges(BinaryWriter bw)
        {
            bw.Write((int)FileSection.EdgeHinges);
            bw.Write(edgeHinges.Count);
            foreach (EdgeHingeData edgeHinge in edgeHinges)
            {
                edgeHinge.WriteData(bw);
            }
        }

        private void WriteLevels(BinaryWriter bw)
        {
            bw.Write((int)FileSection.Levels);
            this.levelsData.WriteData(bw);
        }

        /// <summary>
        /// The section marker and count stay in the memory stream until the first WriteLink flush
        /// moves them to the file together with that link's own marker.
        /// </summary>
        private void WriteLinks(BinaryWriter bw, FileStream fs)
        {
            bw.Write((int)FileSection.Links);
            bw.Write(nodeLinks.Count);
            foreach (LinkData element in nodeLinks)
            {
                WriteLink(element, bw, fs);
            }
        }

        /// <summary>
        /// Each record is laid out in the file as an int32 marker, then an int64 payload length,
        /// then the payload. The first flush sends the marker, the length goes directly to the
        /// file, and the second flush sends the payload. A 120-byte payload gives 4 + 8 + 120
        /// bytes.
        /// </summary>
        private void WriteLink(ExportData element, BinaryWriter bw, FileStream fs)
        {
            bw.Write((int)FileSection.Links);
            FlushAndResetStream((MemoryStream)bw.BaseStream, fs);

            element.WriteData(bw);
            long length = bw.BaseStream.Length;
            WriteLengthToStream(fs, length);

            FlushAndResetStream((MemoryStream)bw.BaseStream, fs);
        }

        /// <summary>
        /// The count covers both elements and supports, because supports are written as records
        /// within this section, each marked Supports instead of StructuralModels.
        /// </summary>
        private void WriteStructuralModels(BinaryWriter bw, FileStream fs)
        {
            bw.Write((int)FileSection.StructuralModels);
            bw.Write(this.structuralElements.Count + this.supports.Count);
            foreach (ElementData element in this.structuralElements)
            {
                WriteStructuralModel(element, bw, fs);
            }

            foreach (SupportData support in this.supports)
            {
                WriteSupport(support, bw, fs);
            }
        }

        /// <summary>
        /// Uses the same marker, length, payload layout as WriteLink, with the StructuralModels
        /// marker.
        /// </summary>
        private void WriteStructuralModel(ExportData element, BinaryWriter bw, FileStream fs)
        {
            bw.Write((int)FileSection.StructuralModels);
            FlushAndResetStream((MemoryStream)bw.BaseStream, fs);

            element.WriteData(bw);
            long length = bw.BaseStream.Length;
            WriteLengthToStream(fs, length);

            FlushAndResetStream((MemoryStream)bw.BaseStream, fs);
        }

        /// <summary>
        /// Uses the same record layout, but marks the record as a support inside the structural
        /// models section.
        /// </summary>
        private void WriteSupport(ExportData element, BinaryWriter bw, FileStream fs)
        {
            bw.Write((int)FileSection.Supports);
            FlushAndResetStream((MemoryStream)bw.BaseStream, fs);

            element.WriteData(bw);
            long length = bw.BaseStream.Length;
            WriteLengthToStream(fs, length);

            FlushAndResetStream((MemoryStream)bw.BaseStream, fs);
        }

        /// <summary>
        /// Combinations and cases are written as length-prefixed payloads without per-record
        /// markers. The section marker and combination count reach the file at the first flush in
        /// the loop; with no combinations they stay buffered and are copied together with the case
        /// count.
        /// </summary>
        private void WriteLoads(BinaryWriter bw, FileStream fs)
        {
            bw.Write((int)FileSection.Loads);
            bw.Write(this.loadCombinations.Count);
            foreach (LoadCombination loadCombination in this.loadCombinations)
            {
                FlushAndResetStream((MemoryStream)bw.BaseStream, fs);

                loadCombination.WriteData(bw);
                long length = bw.BaseStream.Length;
                WriteLengthToStream(fs, length);

                FlushAndResetStream((MemoryStream)bw.BaseStream, fs);
            }

            bw.Write(this.loadCases.Count);
            foreach (LoadCase loadCase in this.loadCases.Values)
            {
                FlushAndResetStream((MemoryStream)bw.BaseStream, fs);

                loadCase.WriteData(bw);
                long length = bw.BaseStream.Length;
                WriteLengthToStream(fs, length);

                FlushAndResetStream((MemoryStream)bw.BaseStream, fs);
            }

            // This final zero stays in the memory stream and reaches the file through the flush
            // that Export calls after WriteLoads returns.
            bw.Write(0);
        }
    }
}
