// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code. The analysis models come from the model file (ModelFile.cs). Objects handed
// out are the stored ones, so changes made through them (then Modify) are kept and saved by
// Model.CommitChanges.
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace Tekla.Structures.Analysis
{
    public class Analysis
    {
        /// <summary>Connects to the analysis models of the open model.</summary>
        public Analysis() { }

        public AnalysisObjectSelector GetAnalysisObjectSelector()
        {
            return new AnalysisObjectSelector(ModelData.Current);
        }
    }

    public class AnalysisObjectSelector
    {
        private readonly ModelData data;

        internal AnalysisObjectSelector(ModelData data)
        {
            this.data = data;
        }

        public AnalysisObjectEnumerator GetAnalysisModels()
        {
            return new AnalysisObjectEnumerator(data.AnalysisModels);
        }

        /// <summary>The objects of one type in the analysis model of that name (empty if there is none).</summary>
        public AnalysisObjectEnumerator GetAllObjectsWithType(AnalysisObject.AnalysisObjectEnum Enum, string AnalysisModelName)
        {
            AnalysisModel model = data.AnalysisModels.FirstOrDefault(x => x.AnalysisModelName == AnalysisModelName);
            if (model == null)
                return new AnalysisObjectEnumerator(new AnalysisObject[0]);
            return new AnalysisObjectEnumerator(model.AllObjects().Where(x => x.ObjectType == Enum));
        }
    }

    public class AnalysisObjectEnumerator
    {
        private readonly List<AnalysisObject> items;
        private int index = -1;

        internal AnalysisObjectEnumerator(IEnumerable<AnalysisObject> items)
        {
            this.items = items.ToList();
        }

        public AnalysisObject Current
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
        }

        public bool MoveNext()
        {
            if (index < items.Count)
                index++;
            return index < items.Count;
        }

        public void Reset()
        {
            index = -1;
        }

        public int GetSize()
        {
            return items.Count;
        }
    }

    public abstract class AnalysisObject
    {
        /// <summary>Kinds of analysis object; the values are distinct small numbers.</summary>
        public enum AnalysisObjectEnum
        {
            ANALYSIS_MODEL = 0,
            ANALYSIS_PART = 1,
            ANALYSIS_BAR = 2,
            ANALYSIS_MEMBER = 3,
            ANALYSIS_AREA = 4,
            ANALYSIS_EDGE = 5,
            ANALYSIS_POSITION = 6,
            ANALYSIS_NODE = 7,
            ANALYSIS_NODE_LINK = 8,
            ANALYSIS_LOAD_GROUP = 9,
            ANALYSIS_LOAD_COMBINATION = 10,
            ANALYSIS_DECOMPOSED_NODE_LOAD = 11,
            ANALYSIS_DECOMPOSED_MEMBER_LOAD = 12,
            ANALYSIS_DECOMPOSED_BAR_LOAD = 13,
            ANALYSIS_DECOMPOSED_AREA_LOAD = 14,
        }

        public Identifier ID { get; internal set; } = new Identifier();

        /// <summary>Name of the analysis model the object belongs to.</summary>
        public string AnalysisModelName { get; internal set; } = "";

        /// <summary>The object this one comes from (for a member: the model part).</summary>
        public Identifier FatherObjectID { get; internal set; } = new Identifier();

        /// <summary>The second father (for a member: its analysis bar).</summary>
        public Identifier FatherObject2ID { get; internal set; } = new Identifier();

        internal abstract AnalysisObjectEnum ObjectType { get; }

        /// <summary>Keeps the changes made to this object (they are saved by Model.CommitChanges).</summary>
        public bool Modify()
        {
            return IsInOpenModel();
        }

        public bool Select()
        {
            return IsInOpenModel();
        }

        private bool IsInOpenModel()
        {
            return ModelData.Current.AnalysisModels.Any(m => m == this || m.AllObjects().Contains(this));
        }
    }

    public sealed class AnalysisModel : AnalysisObject
    {
        internal readonly List<AnalysisPart> Parts = new List<AnalysisPart>();
        internal readonly List<AnalysisNode> Nodes = new List<AnalysisNode>();
        internal readonly List<AnalysisNodeLink> NodeLinks = new List<AnalysisNodeLink>();
        internal readonly List<AnalysisLoadGroup> LoadGroups = new List<AnalysisLoadGroup>();
        internal readonly List<AnalysisLoadCombination> LoadCombinations = new List<AnalysisLoadCombination>();
        internal readonly List<AnalysisDecomposedLoad> Loads = new List<AnalysisDecomposedLoad>();

        public AnalysisModel() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_MODEL; } }

        public AnalysisObjectEnumerator AnalysisParts { get { return new AnalysisObjectEnumerator(Parts); } }
        public AnalysisObjectEnumerator AnalysisNodes { get { return new AnalysisObjectEnumerator(Nodes); } }
        public AnalysisObjectEnumerator AnalysisNodeLinks { get { return new AnalysisObjectEnumerator(NodeLinks); } }
        public AnalysisObjectEnumerator AnalysisLoadGroups { get { return new AnalysisObjectEnumerator(LoadGroups); } }
        public AnalysisObjectEnumerator AnalysisLoadCombinations { get { return new AnalysisObjectEnumerator(LoadCombinations); } }

        /// <summary>Every object of the model, the parts' bars, members, areas and edges included.</summary>
        internal IEnumerable<AnalysisObject> AllObjects()
        {
            foreach (AnalysisPart part in Parts)
            {
                yield return part;
                foreach (AnalysisBar bar in part.AnalysisBars)
                {
                    yield return bar;
                    foreach (AnalysisMember member in bar.Members)
                        yield return member;
                }
                foreach (AnalysisArea area in part.AnalysisAreas)
                {
                    yield return area;
                    foreach (AnalysisAreaPolygon polygon in new[] { area.Area }.Concat(area.AreaHoles))
                        foreach (AnalysisEdge edge in polygon.Edges)
                            yield return edge;
                }
            }
            foreach (AnalysisNode node in Nodes) yield return node;
            foreach (AnalysisNodeLink link in NodeLinks) yield return link;
            foreach (AnalysisLoadGroup group in LoadGroups) yield return group;
            foreach (AnalysisLoadCombination combination in LoadCombinations) yield return combination;
            foreach (AnalysisDecomposedLoad load in Loads) yield return load;
        }
    }

    public sealed class AnalysisMaterial
    {
        /// <summary>Named like the plug-in's own material classes (MATERIAL_STEEL …), which it converts to by name.</summary>
        public enum MaterialTypeEnum
        {
            MATERIAL_UNKNOWN = 0,
            MATERIAL_STEEL = 1,
            MATERIAL_CONCRETE = 2,
            MATERIAL_TIMBER = 3,
            MATERIAL_MISC = 4,
        }

        internal AnalysisMaterial() { }

        public string Name { get; internal set; } = "";
        public MaterialTypeEnum MaterialType { get; internal set; }
        public double Density { get; internal set; }
        public double ModulusOfElasticity { get; internal set; }
        public double PoissonsRatio { get; internal set; }
        public double ThermalDilatation { get; internal set; }
        public double DampingFactor { get; internal set; }
    }

    public sealed class AnalysisConnectivity
    {
        /// <summary>FIX, FIXED and Connection_static are one value: a fully connected component.</summary>
        public enum ConnectivityEnum
        {
            FIXED = 0,
            FIX = 0,
            Connection_static = 0,
            FREE = 1,
            RIGID = 2,
            ELASTIC_CONNECTION = 3,
        }

        internal AnalysisConnectivity() { }

        /// <summary>Six entries: Ux, Uy, Uz, Rx, Ry, Rz.</summary>
        public ConnectivityEnum[] Connectivity { get; internal set; } = new ConnectivityEnum[6];

        /// <summary>Six spring values, in the order of Connectivity.</summary>
        public double[] Spring { get; internal set; } = new double[6];
    }

    public sealed class AnalysisPartEnd
    {
        internal AnalysisPartEnd() { }

        public AnalysisConnectivity Connectivity { get; internal set; } = new AnalysisConnectivity();
    }

    public sealed class AnalysisPartBarAttributes
    {
        internal AnalysisPartBarAttributes() { }

        public AnalysisPartEnd BarStartCondition { get; internal set; } = new AnalysisPartEnd();
        public AnalysisPartEnd BarEndCondition { get; internal set; } = new AnalysisPartEnd();
    }

    public sealed class AnalysisPartAreaAttributes
    {
        public enum AreaSupportTypeEnum { NONE, SIMPLE, FULL }

        internal AnalysisPartAreaAttributes() { }

        public AreaSupportTypeEnum AreaSupportType { get; internal set; } = AreaSupportTypeEnum.NONE;
    }

    public sealed class AnalysisPart : AnalysisObject
    {
        /// <summary>How the part is analysed; the export reads only POINT parts.</summary>
        public enum PartTypeEnum { POINT = 0, NONE = 1 }

        internal AnalysisPart() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_PART; } }

        /// <summary>The Identifier of the model part.</summary>
        public Identifier PartID { get; internal set; } = new Identifier();
        public PartTypeEnum PartType { get; internal set; } = PartTypeEnum.POINT;
        public List<AnalysisBar> AnalysisBars { get; internal set; } = new List<AnalysisBar>();
        public List<AnalysisArea> AnalysisAreas { get; internal set; } = new List<AnalysisArea>();
        public AnalysisPartBarAttributes AnalysisPartBarAttributes { get; internal set; } = new AnalysisPartBarAttributes();
        public AnalysisPartAreaAttributes AnalysisPartAreaAttributes { get; internal set; } = new AnalysisPartAreaAttributes();
        public AnalysisMaterial Material { get; internal set; } = new AnalysisMaterial();
        /// <summary>The part's up direction (its local y).</summary>
        public Vector UpDirection { get; internal set; } = new Vector(0, 0, 1);
    }

    public sealed class AnalysisCurvature
    {
        internal AnalysisCurvature() { }

        /// <summary>0 for a straight bar.</summary>
        public double Radius { get; internal set; }

        /// <summary>Direction from the bar towards the centre of its arc.</summary>
        public Vector RadiusDirection { get; internal set; } = new Vector(0, 0, 0);
    }

    public sealed class AnalysisBar : AnalysisObject
    {
        public enum CardinalPointEnum
        {
            MiddleCenter = 0,
            TopLeft,
            TopCenter,
            TopRight,
            MiddleLeft,
            MiddleRight,
            BottomLeft,
            BottomCenter,
            BottomRight,
        }

        internal AnalysisBar() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_BAR; } }

        /// <summary>Positions along the bar; the first and last are its end nodes.</summary>
        public List<AnalysisPosition> Positions { get; internal set; } = new List<AnalysisPosition>();
        public List<AnalysisMember> Members { get; internal set; } = new List<AnalysisMember>();
        public AnalysisCurvature Curvature { get; internal set; } = new AnalysisCurvature();
        public CardinalPointEnum CardinalPoint { get; internal set; } = CardinalPointEnum.MiddleCenter;
        public AnalysisMaterial Material { get; internal set; } = new AnalysisMaterial();
    }

    /// <summary>A piece of a bar: FatherObjectID is the model part, FatherObject2ID the bar.</summary>
    public sealed class AnalysisMember : AnalysisObject
    {
        internal AnalysisMember() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_MEMBER; } }
    }

    public sealed class AnalysisPosition : AnalysisObject
    {
        internal AnalysisPosition() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_POSITION; } }

        public AnalysisNode Node { get; internal set; }
    }

    /// <summary>Edge i of a polygon runs from position i to position i + 1 (the last one back to the first).</summary>
    public sealed class AnalysisEdge : AnalysisObject
    {
        internal AnalysisEdge() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_EDGE; } }

        public AnalysisConnectivity Connectivity { get; internal set; } = new AnalysisConnectivity();
    }

    public sealed class AnalysisAreaPolygon
    {
        internal AnalysisAreaPolygon() { }

        public List<AnalysisPosition> Positions { get; internal set; } = new List<AnalysisPosition>();

        /// <summary>A new list on each read (the plug-in appends hole edges to it); the edges in it are the stored ones.</summary>
        public List<AnalysisEdge> Edges { get { return new List<AnalysisEdge>(edges); } }
        internal readonly List<AnalysisEdge> edges = new List<AnalysisEdge>();
    }

    public sealed class AnalysisArea : AnalysisObject
    {
        internal AnalysisArea() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_AREA; } }

        public AnalysisAreaPolygon Area { get; internal set; } = new AnalysisAreaPolygon();
        public List<AnalysisAreaPolygon> AreaHoles { get; internal set; } = new List<AnalysisAreaPolygon>();
        public double Thickness { get; internal set; }
        public AnalysisMaterial Material { get; internal set; } = new AnalysisMaterial();
    }

    public sealed class AnalysisSupport
    {
        /// <summary>NONE: the node has no support in that direction at all; FREE: supported node, free direction.</summary>
        /// <summary>NONE and FREE both mean a direction that is not supported.</summary>
        public enum SupportEnum { FREE = 0, NONE = FREE, RIGID = 2, SPRING = 3 }

        internal AnalysisSupport() { }

        /// <summary>Six entries: Ux, Uy, Uz, Rx, Ry, Rz.</summary>
        public SupportEnum[] Support { get; internal set; } = new SupportEnum[6];

        /// <summary>Six spring values, in the order of Support.</summary>
        public double[] Spring { get; internal set; } = new double[6];
    }

    public sealed class AnalysisNode : AnalysisObject
    {
        internal AnalysisNode() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_NODE; } }

        public Vector Position { get; internal set; } = new Vector(0, 0, 0);
        public AnalysisSupport Support { get; internal set; } = new AnalysisSupport();
        public bool IsUserSupport { get; set; }
        /// <summary>The frame the support directions refer to.</summary>
        public CoordinateSystem CoordinateSystem { get; set; } = new CoordinateSystem(new Point(0, 0, 0), new Vector(1, 0, 0), new Vector(0, 1, 0));
    }

    public sealed class AnalysisNodeLink : AnalysisObject
    {
        internal AnalysisNodeLink() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_NODE_LINK; } }

        public AnalysisNode StartNode { get; internal set; }
        public AnalysisNode EndNode { get; internal set; }
    }

    public sealed class AnalysisLoadGroup : AnalysisObject
    {
        internal AnalysisLoadGroup() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_LOAD_GROUP; } }

        public string Name { get; internal set; } = "";
    }

    public sealed class AnalysisLoadCombination : AnalysisObject
    {
        /// <summary>Ultimate types start with U.</summary>
        public enum LoadCombinationTypeEnum { ULTIMATE, SERVICEABILITY }

        internal AnalysisLoadCombination() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_LOAD_COMBINATION; } }

        public string Name { get; internal set; } = "";
        public LoadCombinationTypeEnum Type { get; internal set; }
        /// <summary>The load groups (their IDs), one entry per factor in each factor list.</summary>
        public List<Identifier> GroupIDs { get; internal set; } = new List<Identifier>();
        public List<double> PartialSafetyFactors { get; internal set; } = new List<double>();
        public List<double> ReductionFactors { get; internal set; } = new List<double>();
        public List<double> ScalingFactors { get; internal set; } = new List<double>();
    }

    public abstract class AnalysisDecomposedLoad : AnalysisObject
    {
        public enum AnalysisDecomposedLoadDirectionEnum { X, Y, Z }

        /// <summary>Shape of the load (POINT, LINE or AREA) and the global axis it acts along.</summary>
        public enum AnalysisLoadTypeEnum
        {
            POINT_LOAD_X, POINT_LOAD_Y, POINT_LOAD_Z,
            LINE_LOAD_X, LINE_LOAD_Y, LINE_LOAD_Z,
            AREA_LOAD_X, AREA_LOAD_Y, AREA_LOAD_Z,
        }

        /// <summary>The ID of the load group (equal to the AnalysisLoadGroup's ID).</summary>
        public Identifier ModelLoadGroupID { get; internal set; } = new Identifier();
        /// <summary>The analysis object the load acts on (a node, member, bar or area).</summary>
        public Identifier ObjectAttachedToID { get; internal set; } = new Identifier();
        public AnalysisObjectEnum ObjectAttachedToType { get; internal set; }
        public AnalysisLoadTypeEnum AnalysisLoadType { get; internal set; }
        public AnalysisDecomposedLoadDirectionEnum Direction { get; internal set; } = AnalysisDecomposedLoadDirectionEnum.Z;
    }

    public sealed class AnalysisDecomposedNodeLoad : AnalysisDecomposedLoad
    {
        internal AnalysisDecomposedNodeLoad() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_DECOMPOSED_NODE_LOAD; } }

        public Vector F { get; internal set; } = new Vector(0, 0, 0);
        public Vector M { get; internal set; } = new Vector(0, 0, 0);
    }

    /// <summary>Load along a member: StartDistance from the start, EndDistance back from the end.</summary>
    public sealed class AnalysisDecomposedMemberLoad : AnalysisDecomposedLoad
    {
        internal AnalysisDecomposedMemberLoad() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_DECOMPOSED_MEMBER_LOAD; } }

        public double StartValue { get; internal set; }
        public double EndValue { get; internal set; }
        public double StartDistance { get; internal set; }
        public double EndDistance { get; internal set; }
    }

    /// <summary>Load along a bar: StartDistance from the start, EndDistance back from the end.</summary>
    public sealed class AnalysisDecomposedBarLoad : AnalysisDecomposedLoad
    {
        internal AnalysisDecomposedBarLoad() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_DECOMPOSED_BAR_LOAD; } }

        public double StartValue { get; internal set; }
        public double EndValue { get; internal set; }
        public double StartDistance { get; internal set; }
        public double EndDistance { get; internal set; }
    }

    /// <summary>Load on an area: Positions are its corners, Magnitudes the values at the first ones.</summary>
    public sealed class AnalysisDecomposedAreaLoad : AnalysisDecomposedLoad
    {
        internal AnalysisDecomposedAreaLoad() { }

        internal override AnalysisObjectEnum ObjectType { get { return AnalysisObjectEnum.ANALYSIS_DECOMPOSED_AREA_LOAD; } }

        public double[] Magnitudes { get; internal set; } = new double[0];
        public List<Point> Positions { get; internal set; } = new List<Point>();
    }
}
