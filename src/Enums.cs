/*
 * Shared codes and two small option structs for the library: geometry, material, section, support,
 * rebar, load, import/export results and model-update workflow. None of it holds logic or state.
 * Where a member has an explicit number, that number is what an int cast gives or accepts. Several
 * enums reuse the same member names under different numbers, so converting between them has to go
 * by name or an explicit map rather than a cast.
 */
namespace TeklaApiDLL {
    /// <summary>
    /// Values are fixed at 0 to 2, so default(ActionType) is Point.
    /// </summary>
    internal enum ActionType {
        Point = 0,
        Line = 1,
        Area = 2
    }

    internal enum AssocGeomType {
        Node,
        Line
    }

    /// <summary>
    /// Steel through brick run 1 to 5 after MATERIAL_MISC at 0.
    /// </summary>
    internal enum AxisMaterialType {
        MATERIAL_MISC,
        MATERIAL_STEEL,
        MATERIAL_CONCRETE,
        MATERIAL_TIMBER,
        MATERIAL_ALUMINIUM,
        MATERIAL_BRICK,
        /// <summary>
        /// Jumps to 100, so casting any int from 6 to 99 yields an unnamed value that
        /// Enum.IsDefined rejects.
        /// </summary>
        MATERIAL_REBAR = 100
    }

    /// <summary>
    /// Numbered by position from easEC = 0 up to easCA_CSA_S6_06 = 23.
    /// </summary>
    internal enum AxisStandard {
        easEC,
        easDIN,
        easMSZ,
        easSTAS,
        easNEN,
        easSIA,
        easITA,
        easEC_A,
        easEC_D,
        easEC_UK,
        easEC_NL,
        easEC_B,
        easEC_FIN,
        easEC_HU,
        easEC_RO,
        easEC_CZ,
        easEC_SK,
        easEC_PL,
        easEC_DK,
        easEC_S,
        easUS,
        easCA_NBCC1995,
        easCA_NBCC_2010,
        easCA_CSA_S6_06,
        /// <summary>
        /// The explicit 24 matches the next implicit number. A member inserted above it would also
        /// get 24 and share the value with easNone.
        /// </summary>
        easNone=24
    }

    /// <summary>
    /// Same names as AxisStandard but in a different order. For example, easEC is 0 here but also 0
    /// in AxisStandard only by coincidence of name. Here easNone is 0 and easEC is 2, so casting
    /// AxisStandard.easEC (0) to this type gives easNone.
    /// </summary>
    internal enum AxisStandardImport {
        easNone,
        easMSZ,
        easEC,
        easDIN1,
        easSTAS,
        easNEN,
        easDIN2,
        easSIA,
        easEC_D,
        easITA,
        easEC_A,
        easEC_UK,
        easEC_NL,
        easEC_FIN,
        easEC_HU,
        easEC_RO,
        easEC_CZ,
        easEC_B,
        easEC_PL,
        easEC_DK,
        easEC_S,
        easUS,
        easCA_NBCC1995,
        easCA_NBCC_2010,
        easCA_CSA_S6_06,
        easEC_SK,
        easEC_LV
    }

    internal enum BordaExcType {
        Custom,
        Top,
        Middle,
        Bottom
    }

    /// <summary>
    /// Starts at 1, so default(ChangeType) and a zeroed field hold 0, which no member names.
    /// Profile is 2 and SpringCharacteristics is 5.
    /// </summary>
    internal enum ChangeType {
        Geometry = 1,
        Profile,
        Thickness,
        Material,
        SpringCharacteristics,
    }

    internal enum CsukloTip {
        Fix = 0,
        Szabad,
        Felmerev,
        Keplekeny,
        PushOver,
    }

    internal enum EdgeType {
        etPoint,
        etLine,
        etCircleArc,
        etEllipse,
    }

    internal enum ElementType {
        Linear = 0,
        Region = 1,
        Wall = 2
    };

    /// <summary>
    /// Success is 0 and every failure code is negative, so a result below zero marks any of the
    /// errors.
    /// </summary>
    internal enum ExportResult {
        erOK = 0,
        erUnkownError = -1,
        erNoProject = -2,
        erUserStopAtMain = -3,
        erUserStopAtMaterials = -4,
        erUserStopAtSections = -5,
        erNoFileName = -6,
        erFileSave = -7,
        erCOMserver = -8,
        erSimpleExit = -9,
    }

    internal enum HandleAmbiguous {
        Keep,
        ImportNew
    }

    internal enum HandleMissing {
        Keep,
        Remove
    }

    internal enum HandleModified {
        Accept, Reject
    }

    /// <summary>
    /// The dictionaries are reference fields, so default(HandleWorkflow) leaves all three null
    /// until they are assigned. The modified map holds one decision per change type for each
    /// importable.
    /// </summary>
    internal struct HandleWorkflow {
        internal System.Collections.Generic.Dictionary<Importable, HandleAmbiguous> ambiguous;
        internal System.Collections.Generic.Dictionary<Importable, HandleMissing> missing;
        internal System.Collections.Generic.Dictionary<Importable, System.Collections.Generic.Dictionary<ChangeType, HandleModified>> modified;
    }

    /// <summary>
    /// A default ImportOptions has a null filename, Overwrite handling, zero tolerance and
    /// fitWorkArea off.
    /// </summary>
    internal struct ImportOptions {
        public string filename;
        public ModelHandling modelHandling;
        public string analysisModelName;
        public double editingTolerance;
        public bool fitWorkArea;
    }

    internal enum ImportedFileStatus {
        Ok = 0,
        NotTekla = 1,
        LaterFileVersion = 2,
        FileNotExists = 3
    }

    internal enum LineTypeImport {
        Line, Arc, Ellipse, Bezier, Invalid
    }

    internal enum LoadOrientation {
        Project = 0,
        WorkPlane = 1,
        HostLocalCoordinateSystem = 2
    }

    internal enum LoadType {
        Action = 0,
        LoadCase = 1,
        LoadCombination = 2
    }

    internal enum LocationType {
        Point = 0,
        Curve = 1,
        None = 2
    }

    /// <summary>
    /// Uses its own numbering. Steel is 1 here and in AxisMaterialType, but timber is 5 here and 3
    /// there, and rebar is 3 here and 100 there.
    /// </summary>
    internal enum MaterialCatalogType {
        MATERIAL_STEEL = 1,
        MATERIAL_CONCRETE = 2,
        MATERIAL_REBAR = 3,
        MATERIAL_REBAR_MESH = 4,
        MATERIAL_TIMBER = 5,
        MATERIAL_MISC = 6
    }
    /// <summary>
    /// Public, unlike the surrounding enums, so code outside the assembly can see it.
    /// </summary>
    public enum MaterialRecognitionType {
        Auto,
        User
    }

    internal enum MeshMainDir {
        Mmd1,
        Mmd2
    }

    internal enum ModelHandling {
        Overwrite,
        Update
    }

    /// <summary>
    /// Egyedi is 0, so default(ProfileType) is Egyedi, not the -1 member. Values 132 to 135 and 140
    /// have no name.
    /// </summary>
    internal enum ProfileType {
        NemDefinialt = -1,
        Egyedi = 0,
        I = 100,
        U = 101,
        L = 102,
        Gyuru = 103,
        Kor = 104,
        Teglalap = 105,
        C = 106,
        Z = 107,
        S = 108,
        J = 109,
        T = 110,
        Zart = 111,
        L2 = 112,
        FelKor = 113,
        KiekeltI = 114,
        VFSokszog = 115,
        NemSzimmI = 116,
        U2_Opened = 117,
        I2 = 118,
        Doboz = 119,
        U2_Closed = 120,
        L2_Flange = 121,
        KerekitettTegla = 122,
        TomorTeglaZart = 123,
        TomorIHid = 124,
        TomorTV = 125,
        TomorTHid = 126,
        TomorCso = 127,
        TomorTrapez = 128,
        L2X = 129,
        L4 = 130,
        Kereszt = 131,
        /// <summary>
        /// Numbering resumes at 136 after Kereszt = 131.
        /// </summary>
        KiekeltI2 = 136,
        HSQ = 137,
        HSQA = 138,
        I2X = 139,
        IFB = 141,
        SFB = 142

    }

    /// <summary>
    /// Profile subtypes as the section parameter classes tell them apart. Each value equals the
    /// Tekla ProfileItem.ProfileItemSubTypeEnum value it stands for, since the two are compared
    /// as integers.
    /// </summary>
    internal enum ProfileItemSubTypeEnum {
        ANGLE = 2001,
        LPROFILE = 2002,
        UPROFILE = 4001,
        UCHANNEL = 4002,
        RECTANGLEHSS = 8001,
        BOXPROFILE = 8002,
        CPROFILE = 9001,
        CHANNEL = 9002,
        IPROFILE = 10001,
        I_BEAM = 10002,
        WELDEDBOX = 11001,
        WELDEDBOX2 = 11002,
        ZLPROFILE = 15001,
        ZLPROFILE2 = 15002,
        CLPROFILE = 16001,
        CLPROFILE2 = 16002
    }

    internal enum RebarRole {
        Main = 0,
        Shear = 1,
        Ligature = 2,
        Stud = 3,
        Punching = 4,
        Edge = 5,
        Ring = 6,
        UserDefined = 7,
        NotDefined = 8,
        /// <summary>
        /// Unset (9) and NotDefined (8) are separate values and compare unequal.
        /// </summary>
        Unset = 9
    }

    internal enum RebarSurface {
        Plain = 0,
        Textured = 1,
        Unset = 2
    }

    internal enum RebarType {
        Ribbed = 0,
        Welded = 1,
        Plain = 2
    }

    internal enum ReferenceType {
        Point = 0,
        Vector = 1,
        Axis = 2,
        Plane = 3,
        Betha = 4,
        NoRef = 5
    }

    /// <summary>
    /// Public and negative. Each value is written out, so a cast from the matching int lands on the
    /// named member only when the number is exact.
    /// </summary>
    public enum RevitCategory {
        OST_Walls = -2000011,
        OST_Roofs = -2000035,
        OST_Floors = -2000032,
        OST_Ramps = -2000180,
        OST_StructuralColumns = -2001330,
        OST_StructuralFraming = -2001320,
        OST_Truss = -2009600,
        OST_StructuralFoundation = -2001300,
        OST_PointLoads = -2005201,
        OST_LineLoads = -2005202,
        OST_AreaLoads = -2005203,
        OST_LoadCases = -2005210,
        OST_Loads = -2005200,
        OST_RigidLinksAnalytical = -2009644,
        OST_EdgeHinges = -2001234

    }

    /// <summary>
    /// A third numbering for the same material names: steel is 3 here, 1 in MaterialCatalogType and
    /// 1 in AxisMaterialType.
    /// </summary>
    internal enum RevitMaterialClass {
        MATERIAL_UNKNOWN = 0,
        MATERIAL_BASIC = 1,
        MATERIAL_GENERIC = 2,
        MATERIAL_STEEL = 3,
        MATERIAL_CONCRETE = 4,
        MATERIAL_TIMBER = 5,
        MATERIAL_LIQUID = 6,
        MATERIAL_GAS = 7,
        MATERIAL_PLASTIC = 8,
        MATERIAL_MISC = 9
    }

    internal enum RudExcType {
        None,
        Feluletborda,
        Local,
        Reloffs,
        Group,
        Ref
    }

    /// <summary>
    /// Invalid is -1 and NotDefined is 0, which is the default. Values 1, 3 and 4 are unnamed, and
    /// the named shapes run from 2 to 39.
    /// </summary>
    internal enum StructuralSectionShape {
        Invalid = -1,
        NotDefined = 0,
        RectangleParameterized = 2,
        PipeStandard = 5,
        IParallelFlange = 6,
        ISlopedFlange = 7,
        IWideFlange = 8,
        CParallelFlange = 9,
        CSlopedFlange = 10,
        LAngle = 11,
        RectangularBar = 12,
        RoundBar = 13,
        RectangleHSS = 14,
        RoundHSS = 15,
        IWelded = 16,
        ISplitParallelFlange = 17,
        ISplitSlopedFlange = 18,
        StructuralTees = 19,
        CProfile = 20,
        CProfileWithLips = 21,
        CProfileWithFold = 22,
        LProfile = 23,
        LProfileWithLips = 24,
        ZProfile = 25,
        ZProfileWithLips = 26,
        SigmaProfile = 27,
        SigmaProfileWithLips = 28,
        SigmaProfileWithFold = 29,
        UserDefined = 30,
        ConcreteRectangle = 31,
        ConcreteRectangleCut = 32,
        ConcreteT = 33,
        ConcreteCross = 34,
        ConcreteRound = 35,
        IUnsymmetrical = 36,
        WeldedBoxes = 37,
        HSQ = 38,
        HSQA = 39
    }

    internal enum SupportType {
        Nodal,
        Linear,
        Surface
    }

    internal enum SupportTypeImport {
        Cspt_Glob,
        Cspt_Rudlok,
        Cspt_Elrelativ,
        Cspt_Referencia,
        Cspt_Trieder,
        Elmenti_Glob,
        Elmenti_lok,
        RudAgyazas,
        FeluletAgyazas,
        Cspt_Izolator
    }

    /// <summary>
    /// The two aliases share numbers with real members, so a switch cannot list both an alias and
    /// its twin as separate cases.
    /// </summary>
    internal enum TargetVersion {
        X5,
        X6,
        X7,
        X8,
        /// <summary>
        /// Version2019 equals X5 (0) and Rev2022 equals X7 (2). ToString on those values may return
        /// either name.
        /// </summary>
        Version2019 = X5,
        Rev2022 = X7
    }

    internal enum TartomanyExcentricitas {
        excNincs,
        excAllando,
        excEgyiranyu,
        excKetiranyu,
        excFelsoSik,
        excAlsoSik,
        excNone
    }

    internal enum TartomanyVastagsagValtozas {
        vvNincs = 0,
        vvEgyiranyu,
        vvKetiranyu,
        vvNone
    }

    internal enum UregTipus {
        utKor,
        utTeglalap,
        utEgyedi
    }

    internal enum WorkflowElementType {
        Domain,
        Member,
        NodeSupport,
        EdgeSupport,
        DomainSupport
    }

    /// <summary>
    /// By default GUID and indexes are null until they are set.
    /// </summary>
    internal struct WorkflowRec {
        public string GUID;
        public WorkflowElementType elemType;
        public System.Collections.Generic.List<uint> indexes;
    }

    /// <summary>
    /// Starts at 1, so a zeroed WorkflowType is unnamed. Undefined is 7, not the default.
    /// </summary>
    internal enum WorkflowType {
        Unchanged = 1,
        New = 2,
        Ambiguous = 3,
        Modified = 4,
        Deleted = 5,
        Missing = 6,
        Undefined = 7
    }
}
