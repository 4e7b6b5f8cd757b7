// Stand-in for Tekla Structures, written from this plug-in's calls (TeklaApiDLL); not the Tekla product.
// Tekla.Structures.Catalogs: profile and material catalog of the process. It starts from the
// embedded Catalog.xml and takes in the .lis files that the plug-in's import writes
// (CatalogInternal.ConflictHandler for profiles, CatalogHandler.ImportMaterialItems for materials).
//
// Units: lengths mm; ModulusOfElasticity kN/m² (= N/mm² × 1000, as ImportFromAxis writes it);
// densities kg/m³; ThermalDilatation 1/K.
//
// .lis grammar read here (LisFile):
//   header lines (e.g. PROFILE DATABASE EXPORT VERSION = 3) are skipped;
//   an item is  PROFILE_NAME = "name";  or  MATERIAL_NAME = "name";  followed by a { } block;
//   a block holds  WORD = value;  assignments,  "KEY" value  pairs and nested { } blocks
//   (pairs of nested blocks are merged into the item).
// Profile block (as ProfileImport.WriteDataToLisFile writes it):
//   PROFILE_NAME = "X";
//   {
//   TYPE = n; SUB_TYPE = m; COORDINATE = 0.000;
//   {
//   "HEIGHT" 2.00000E+002
//   ...
//   }
//   }
//   The "KEY"s are taken as ProfileItemParameter.Property; the Symbol comes from PropertySymbols.
// Material block (for MaterialImport.WriteDataToLisFile):
//   MATERIAL_NAME = "X";
//   {
//   TYPE = n;                                   (the plug-in's MaterialCatalogType: 1 steel,
//                                                2 concrete, 3 rebar, 4 mesh, 5 timber, 6 misc;
//                                                mapped to MaterialItemTypeEnum by CatalogType)
//   "PROFILE_DENSITY" 7.85000E+003
//   "PLATE_DENSITY" 7.85000E+003
//   "MODULUS_OF_ELASTICITY" 2.10000E+008
//   "POISSONS_RATIO" 3.00000E-001
//   "THERMAL_DILATATION" 1.20000E-005
//   }
//   (optional: DESIGN_CODE = n; missing keys stay 0)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Catalogs
{
    public abstract class ProfileItem
    {
        /// <summary>Profile types. The plug-in's own names for one type share its value.</summary>
        public enum ProfileItemTypeEnum
        {
            PROFILE_UNKNOWN = 0, None = PROFILE_UNKNOWN,
            PROFILE_I = 1, ISectionProfileItemType = PROFILE_I,
            PROFILE_L = 2, LaminatedSectionProfileItemType = PROFILE_L,
            PROFILE_Z = 3, ZSectionProfileItemType = PROFILE_Z,
            PROFILE_U = 4, UProfileItemType = PROFILE_U,
            PROFILE_PL = 5, RectangleProfileItemType = PROFILE_PL,        // solid rectangle / plate
            PROFILE_D = 6, BarProfileItemType = PROFILE_D,                // round bar
            PROFILE_PD = 7, RoundPlateProfileItemType = PROFILE_PD,       // round tube
            PROFILE_P = 8, PlateProfileItemType = PROFILE_P,              // rectangular tube
            PROFILE_C = 9, CSectionProfileItemType = PROFILE_C,
            PROFILE_T = 10, TProfileItemType = PROFILE_T,
            PROFILE_HK = 11, RectangularBoxProfileItemType = PROFILE_HK,  // welded box
            PROFILE_HQ = 13, IsectionFrameProfileItemType = PROFILE_HQ,
            PROFILE_ZZ = 15,
            PROFILE_CC = 16,
            PROFILE_CW = 17,
        }

        /// <summary>Sub types, type × 1000 + n. Names that mean one thing share one value;
        /// the symbols in brackets are what the plug-in reads for that sub type.</summary>
        public enum ProfileItemSubTypeEnum
        {
            PROFILE_UNKNOWN = 0,
            PROFILE_I_HOT_ROLLED = 1001, RolledIProfileItemSubType = PROFILE_I_HOT_ROLLED,              // h b s t r1
            PROFILE_I_WELDED_SYMMETRICAL = 1002, WeldedIProfileItemSubType = PROFILE_I_WELDED_SYMMETRICAL,
            PROFILE_I_WELDED_SYMMETRICAL2 = 1003, TaperedIProfileItemSubType = PROFILE_I_WELDED_SYMMETRICAL2, // h1 h2 b s t
            PROFILE_I_WELDED_UNSYMMETRICAL = 1004, UprightWeldedIProfileItemSubType = PROFILE_I_WELDED_UNSYMMETRICAL, // h b1 b2 s t1 t2
            PROFILE_I_WELDED_UNSYMMETRICAL2 = 1005, TaperedUprightWeldedIProfileItemSubType = PROFILE_I_WELDED_UNSYMMETRICAL2, // h1 h2 ...
            PROFILE_L_EQUAL_LEGS = 2001, LProfileItemSubType = PROFILE_L_EQUAL_LEGS,    // h b t1 t2 r1 r2 (plug-in: ANGLE)
            PROFILE_L_UNEQUAL_LEGS = 2002,                                              // h b t (plug-in: LPROFILE)
            PROFILE_Z = 3001, ZProfileItemSubType = PROFILE_Z,                          // h b t r
            PROFILE_U_HOT_ROLLED = 4001, UProfileItemSubType = PROFILE_U_HOT_ROLLED,    // h b s t r1 (UPROFILE)
            PROFILE_U_COLD_ROLLED = 4002,                                               // h b t (UCHANNEL)
            PROFILE_PL = 5001, RectangularProfileItemSubType = PROFILE_PL,              // h b
            PROFILE_D = 6001, CircularProfileItemSubType = PROFILE_D,                   // d
            PROFILE_PD = 7001, RoundPlateProfileItemSubType = PROFILE_PD,               // d t (or d1 d2 t)
            PROFILE_P_SQUARE = 8001,                                                    // h t (RECTANGLEHSS)
            PROFILE_P_RECTANGULAR = 8002, RectangularHollowProfileItemSubType = PROFILE_P_RECTANGULAR, // h b t (BOXPROFILE)
            TaperedRectangularProfileItemSubType = 8003,                                // h1 h2 b1 b2 t
            PROFILE_C_HOT_ROLLED = 9001,                                                // h b s t r1 (CPROFILE)
            PROFILE_C_COLD_ROLLED = 9002, CProfileItemSubType = PROFILE_C_COLD_ROLLED,  // h b t e (CHANNEL)
            PROFILE_T_HOT_ROLLED = 10001, TProfileItemSubType = PROFILE_T_HOT_ROLLED,   // h b s t r1 (IPROFILE)
            PROFILE_T_WELDED = 10002,                                                   // h b s t r (I_BEAM)
            PROFILE_HK_SYMMETRICAL = 11001, RectangularClosedBoxProfileItemSubType = PROFILE_HK_SYMMETRICAL, // h b s t c (WELDEDBOX)
            PROFILE_HK_UNSYMMETRICAL = 11002,                                           // h b1 b2 s t1 t2 c (WELDEDBOX2)
            PROFILE_HQ_SYMMETRICAL = 13001, OpenIsectionFrameProfileItemSubType = PROFILE_HQ_SYMMETRICAL,      // h b1 b2 s t1 t2
            PROFILE_HQ_UNSYMMETRICAL = 13002, ClosedIsectionFrameProfileItemSubType = PROFILE_HQ_UNSYMMETRICAL, // ... c
            PROFILE_ZZ_SYMMETRICAL = 15001,                                             // h b t e (ZLPROFILE)
            PROFILE_ZZ_UNSYMMETRICAL = 15002,                                           // h b1 b2 t e1 e2 (ZLPROFILE2)
            PROFILE_CC_SYMMETRICAL = 16001,                                             // h b t e (CLPROFILE)
            PROFILE_CC_UNSYMMETRICAL = 16002,                                           // h b1 b2 t e1 e2 (CLPROFILE2)
        }

        public ProfileItemTypeEnum ProfileItemType { get; protected set; }
        public ProfileItemSubTypeEnum ProfileItemSubType { get; protected set; }

        /// <summary>ArrayList of <see cref="ProfileItemParameter"/>.</summary>
        public ArrayList aProfileItemParameters { get; protected set; } = new ArrayList();

        /// <summary>Outline of the section at RelativeLocation (0 start … 1 end), in the section
        /// plane (X across, Y up, Z = 0, mm), centred on its bounding box.</summary>
        public CrossSection GetCrossSection(double RelativeLocation = 0) =>
            new CrossSection(ProfileOutline.Build(this, RelativeLocation));

        internal void Set(ProfileDefinition def)
        {
            if (def == null)
            {
                ProfileItemType = default;
                ProfileItemSubType = default;
                aProfileItemParameters = new ArrayList();
                return;
            }
            ProfileItemType = def.Type;
            ProfileItemSubType = def.SubType;
            aProfileItemParameters = new ArrayList(def.Parameters.Select(p => new ProfileItemParameter(p.Property, p.Symbol, p.Value)).ToList());
        }

        internal double? Value(string symbol) =>
            aProfileItemParameters.Cast<ProfileItemParameter>().FirstOrDefault(p => p.Symbol == symbol)?.Value;
    }

    public class ProfileItemParameter
    {
        internal ProfileItemParameter(string property, string symbol, double value) { Property = property; Symbol = symbol; Value = value; }

        public string Property { get; }
        public string Symbol { get; }
        public double Value { get; }
    }

    /// <summary>A profile of the library catalog (Catalog.xml plus imported .lis profiles).</summary>
    public class LibraryProfileItem : ProfileItem
    {
        /// <summary>True if the name is in the catalog; otherwise the item is left empty.</summary>
        public bool Select(string ProfileName)
        {
            var def = ProfileName == null ? null : CatalogStore.FindProfile(ProfileName);
            Set(def);
            return def != null;
        }
    }

    /// <summary>A profile given by a parametric string; see <see cref="ParametricProfiles"/>.</summary>
    public class ParametricProfileItem : ProfileItem
    {
        /// <summary>True if the string is a parametric profile; otherwise the item is left empty.</summary>
        public bool Select(string ProfileName)
        {
            var def = ParametricProfiles.Parse(ProfileName);
            Set(def);
            return def != null;
        }
    }

    public sealed class CrossSection
    {
        internal CrossSection(List<Point> outer) { OuterSurfacePoints = outer; }

        public List<Point> OuterSurfacePoints { get; }
    }

    public class CrossSectionPoint : Point
    {
        internal CrossSectionPoint(double x, double y, double z) : base(x, y, z) { }
    }

    public class MaterialItem
    {
        public enum MaterialItemTypeEnum
        {
            MATERIAL_UNKNOWN = 0,
            MATERIAL_STEEL = 1,
            MATERIAL_CONCRETE = 2,
            MATERIAL_TIMBER = 3,
            MATERIAL_MISC = 4,
            MATERIAL_REBAR = 5,
            MATERIAL_REBAR_MESH = 6,
        }

        public string MaterialName { get; set; } = "";
        public MaterialItemTypeEnum Type { get; set; }
        public int DesignCode { get; set; }
        public double ModulusOfElasticity { get; set; }
        public double PlateDensity { get; set; }
        public double ProfileDensity { get; set; }
        public double PoissonsRatio { get; set; }
        public double ThermalDilatation { get; set; }

        /// <summary>Fills the item from the catalog; false and an empty (all-default) item when
        /// the name is unknown.</summary>
        public bool Select(string MaterialName)
        {
            var found = MaterialName == null ? null : CatalogStore.FindMaterial(MaterialName);
            CopyFrom(found ?? new MaterialItem());
            return found != null;
        }

        /// <summary>Writes the item back into the catalog under its MaterialName; false if the
        /// catalog has no such material.</summary>
        public bool Modify() => CatalogStore.ModifyMaterial(this);

        internal void CopyFrom(MaterialItem m)
        {
            MaterialName = m.MaterialName; Type = m.Type; DesignCode = m.DesignCode;
            ModulusOfElasticity = m.ModulusOfElasticity; PlateDensity = m.PlateDensity; ProfileDensity = m.ProfileDensity;
            PoissonsRatio = m.PoissonsRatio; ThermalDilatation = m.ThermalDilatation;
        }

        internal MaterialItem Clone()
        {
            var m = new MaterialItem();
            m.CopyFrom(this);
            return m;
        }
    }

    public class MaterialItemEnumerator
    {
        private readonly List<MaterialItem> items;
        private int index = -1;

        internal MaterialItemEnumerator(List<MaterialItem> items) { this.items = items; }

        public MaterialItem Current => index >= 0 && index < items.Count ? items[index] : null;
        public bool MoveNext() => ++index < items.Count;
    }

    public class CatalogHandler
    {
        /// <summary>Copies of every material in the catalog.</summary>
        public MaterialItemEnumerator GetMaterialItems() => new MaterialItemEnumerator(CatalogStore.Materials());

        /// <summary>Reads material blocks from a .lis file, or from the .lis files of a folder
        /// (also files named "folder\*.lis" in the current directory); adds or replaces them.
        /// True if at least one material was read.</summary>
        public bool ImportMaterialItems(string fileName)
        {
            int n = 0;
            foreach (var item in LisFile.Read(LisFile.Files(fileName)).Where(i => i.Kind == "MATERIAL_NAME"))
            {
                CatalogStore.PutMaterial(new MaterialItem
                {
                    MaterialName = item.Name,
                    Type = CatalogType((int)item.Number("TYPE")),
                    DesignCode = (int)item.Number("DESIGN_CODE"),
                    ProfileDensity = item.Number("PROFILE_DENSITY"),
                    PlateDensity = item.Number("PLATE_DENSITY"),
                    ModulusOfElasticity = item.Number("MODULUS_OF_ELASTICITY"),
                    PoissonsRatio = item.Number("POISSONS_RATIO"),
                    ThermalDilatation = item.Number("THERMAL_DILATATION"),
                });
                n++;
            }
            return n > 0;
        }

        /// <summary>The .lis TYPE numbers (1 steel, 2 concrete, 3 rebar, 4 mesh, 5 timber,
        /// 6 misc) as MaterialItemTypeEnum; other numbers are unknown.</summary>
        private static MaterialItem.MaterialItemTypeEnum CatalogType(int type)
        {
            switch (type)
            {
                case 1: return MaterialItem.MaterialItemTypeEnum.MATERIAL_STEEL;
                case 2: return MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE;
                case 3: return MaterialItem.MaterialItemTypeEnum.MATERIAL_REBAR;
                case 4: return MaterialItem.MaterialItemTypeEnum.MATERIAL_REBAR_MESH;
                case 5: return MaterialItem.MaterialItemTypeEnum.MATERIAL_TIMBER;
                case 6: return MaterialItem.MaterialItemTypeEnum.MATERIAL_MISC;
                default: return MaterialItem.MaterialItemTypeEnum.MATERIAL_UNKNOWN;
            }
        }
    }

    // ---------------------------------------------------------------- catalog data

    internal sealed class ProfileParameterDefinition
    {
        public string Property, Symbol;
        public double Value;
    }

    internal sealed class ProfileDefinition
    {
        public string Name;
        public ProfileItem.ProfileItemTypeEnum Type;
        public ProfileItem.ProfileItemSubTypeEnum SubType;
        public List<ProfileParameterDefinition> Parameters = new List<ProfileParameterDefinition>();

        public ProfileDefinition Add(string property, string symbol, double value)
        {
            Parameters.Add(new ProfileParameterDefinition { Property = property, Symbol = symbol, Value = value });
            return this;
        }
    }

    /// <summary>The in-memory catalog of the process, first filled from Catalog.xml.</summary>
    internal static class CatalogStore
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, ProfileDefinition> profiles;
        private static List<MaterialItem> materials;

        private static void Load()
        {
            if (profiles != null) return;
            profiles = new Dictionary<string, ProfileDefinition>(StringComparer.Ordinal);
            materials = new List<MaterialItem>();
            using (var s = typeof(CatalogStore).Assembly.GetManifestResourceStream("Tekla.Structures.Catalog.xml"))
            {
                if (s == null) return;
                var doc = XDocument.Load(s);
                foreach (var p in doc.Root.Elements("Profile"))
                {
                    var def = new ProfileDefinition
                    {
                        Name = (string)p.Attribute("name"),
                        Type = Parse<ProfileItem.ProfileItemTypeEnum>((string)p.Attribute("type")),
                        SubType = Parse<ProfileItem.ProfileItemSubTypeEnum>((string)p.Attribute("subType")),
                    };
                    foreach (var q in p.Elements("Param"))
                        def.Add((string)q.Attribute("property"), (string)q.Attribute("symbol"), Num((string)q.Attribute("value")));
                    profiles[def.Name] = def;
                }
                foreach (var m in doc.Root.Elements("Material"))
                {
                    materials.Add(new MaterialItem
                    {
                        MaterialName = (string)m.Attribute("name"),
                        Type = Parse<MaterialItem.MaterialItemTypeEnum>((string)m.Attribute("type")),
                        DesignCode = (int)Num((string)m.Attribute("designCode") ?? "0"),
                        ModulusOfElasticity = Num((string)m.Attribute("modulusOfElasticity")),
                        ProfileDensity = Num((string)m.Attribute("profileDensity")),
                        PlateDensity = Num((string)m.Attribute("plateDensity")),
                        PoissonsRatio = Num((string)m.Attribute("poissonsRatio")),
                        ThermalDilatation = Num((string)m.Attribute("thermalDilatation")),
                    });
                }
            }
        }

        private static T Parse<T>(string s) => (T)Enum.Parse(typeof(T), s);
        private static double Num(string s) => double.Parse(s, CultureInfo.InvariantCulture);

        public static ProfileDefinition FindProfile(string name)
        {
            lock (Gate) { Load(); return profiles.TryGetValue(name, out var d) ? d : null; }
        }

        public static void PutProfile(ProfileDefinition def)
        {
            lock (Gate) { Load(); profiles[def.Name] = def; }
        }

        public static MaterialItem FindMaterial(string name)
        {
            lock (Gate) { Load(); return materials.FirstOrDefault(m => m.MaterialName == name)?.Clone(); }
        }

        public static List<MaterialItem> Materials()
        {
            lock (Gate) { Load(); return materials.Select(m => m.Clone()).ToList(); }
        }

        public static void PutMaterial(MaterialItem item)
        {
            lock (Gate)
            {
                Load();
                materials.RemoveAll(m => m.MaterialName == item.MaterialName);
                materials.Add(item.Clone());
            }
        }

        public static bool ModifyMaterial(MaterialItem item)
        {
            lock (Gate)
            {
                Load();
                var m = materials.FirstOrDefault(x => x.MaterialName == item.MaterialName);
                if (m == null) return false;
                m.CopyFrom(item);
                return true;
            }
        }
    }

    /// <summary>
    /// The parametric profile strings the plug-in builds (numbers may have decimals, case-insensitive):
    ///   "PL{t}"                       plate thickness            PROFILE_PL: h
    ///   "PL{h}*{b}", "{h}*{b}", "{h}X{b}"  solid rectangle       PROFILE_PL: h b
    ///   "PRMDAS{b}*{h}-{b2}*{h2}-{x}*{y}"  tapered rectangle     PROFILE_PL: h b h2 b2
    ///   "D{d}"                        round bar                  PROFILE_D: d
    ///   "PD{d}*{t}"                   round tube                 PROFILE_PD: d t
    ///   "P{h}*{t}"                    square tube                PROFILE_P_SQUARE: h b(=h) t
    ///   "P{h}*{b}*{t}"                rectangular tube           PROFILE_P_SQUARE if h = b, else PROFILE_P_RECTANGULAR
    /// </summary>
    internal static class ParametricProfiles
    {
        private const string N = @"(\d+(?:\.\d+)?)";
        private static readonly RegexOptions O = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        public static ProfileDefinition Parse(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim().Replace(',', '.');
            Match m;
            double G(int i) => double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
            ProfileDefinition Def(ProfileItem.ProfileItemTypeEnum t, ProfileItem.ProfileItemSubTypeEnum st) =>
                new ProfileDefinition { Name = s, Type = t, SubType = st };
            const ProfileItem.ProfileItemTypeEnum PL = ProfileItem.ProfileItemTypeEnum.PROFILE_PL;
            const ProfileItem.ProfileItemSubTypeEnum PLs = ProfileItem.ProfileItemSubTypeEnum.PROFILE_PL;

            if ((m = Regex.Match(s, "^PRMDAS" + N + @"\*" + N + "-" + N + @"\*" + N + "-" + N + @"\*" + N + "$", O)).Success)
                return Def(PL, PLs).Add("HEIGHT", "h", G(2)).Add("WIDTH", "b", G(1)).Add("HEIGHT_2", "h2", G(4)).Add("WIDTH_2", "b2", G(3));
            if ((m = Regex.Match(s, "^PL" + N + "$", O)).Success)
                return Def(PL, PLs).Add("HEIGHT", "h", G(1));
            if ((m = Regex.Match(s, "^(?:PL)?" + N + @"[*X]" + N + "$", O)).Success)
                return Def(PL, PLs).Add("HEIGHT", "h", G(1)).Add("WIDTH", "b", G(2));
            if ((m = Regex.Match(s, "^D" + N + "$", O)).Success)
                return Def(ProfileItem.ProfileItemTypeEnum.PROFILE_D, ProfileItem.ProfileItemSubTypeEnum.PROFILE_D).Add("DIAMETER", "d", G(1));
            if ((m = Regex.Match(s, "^PD" + N + @"\*" + N + "$", O)).Success)
                return Def(ProfileItem.ProfileItemTypeEnum.PROFILE_PD, ProfileItem.ProfileItemSubTypeEnum.PROFILE_PD)
                    .Add("DIAMETER", "d", G(1)).Add("PLATE_THICKNESS", "t", G(2));
            if ((m = Regex.Match(s, "^P" + N + @"\*" + N + "$", O)).Success)
                return Def(ProfileItem.ProfileItemTypeEnum.PROFILE_P, ProfileItem.ProfileItemSubTypeEnum.PROFILE_P_SQUARE)
                    .Add("HEIGHT", "h", G(1)).Add("WIDTH", "b", G(1)).Add("PLATE_THICKNESS", "t", G(2));
            if ((m = Regex.Match(s, "^P" + N + @"\*" + N + @"\*" + N + "$", O)).Success)
                return Def(ProfileItem.ProfileItemTypeEnum.PROFILE_P, G(1) == G(2)
                        ? ProfileItem.ProfileItemSubTypeEnum.PROFILE_P_SQUARE : ProfileItem.ProfileItemSubTypeEnum.PROFILE_P_RECTANGULAR)
                    .Add("HEIGHT", "h", G(1)).Add("WIDTH", "b", G(2)).Add("PLATE_THICKNESS", "t", G(3));
            return null;
        }
    }

    /// <summary>Outline polygons of the profile shapes, counter-clockwise, centred on the bounding box.</summary>
    internal static class ProfileOutline
    {
        private const int CirclePoints = 32;

        public static List<Point> Build(ProfileItem p, double loc)
        {
            double Raw(string s) => p.Value(s) ?? 0;
            bool Has(string s) => p.Value(s).HasValue;
            // a size that may taper: X, or X1→X2, or X→X2
            double V(string s)
            {
                if (!Has(s) && Has(s + "1") && Has(s + "2")) return Raw(s + "1") + (Raw(s + "2") - Raw(s + "1")) * loc;
                if (Has(s) && Has(s + "2") && !Has(s + "1")) return Raw(s) + (Raw(s + "2") - Raw(s)) * loc;
                return Has(s) ? Raw(s) : Has(s + "1") ? Raw(s + "1") : 0;
            }
            double First(params string[] symbols) => symbols.Where(Has).Select(Raw).DefaultIfEmpty(0).First();
            double MinOf(string a, string b) => Has(a) && Has(b) ? Math.Min(Raw(a), Raw(b)) : First(a, b);

            double h = V("h"), b = V("b");
            var pts = new List<double[]>();
            void Add(double x, double y) => pts.Add(new[] { x, y });

            switch (p.ProfileItemType)
            {
                case ProfileItem.ProfileItemTypeEnum.PROFILE_I:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_HQ:
                {
                    double b1 = First("b1", "b"), b2 = First("b2", "b"), t1 = First("t1", "t"), t2 = First("t2", "t"), s = First("s");
                    Add(-b2 / 2, -h / 2); Add(b2 / 2, -h / 2); Add(b2 / 2, -h / 2 + t2); Add(s / 2, -h / 2 + t2);
                    Add(s / 2, h / 2 - t1); Add(b1 / 2, h / 2 - t1); Add(b1 / 2, h / 2); Add(-b1 / 2, h / 2);
                    Add(-b1 / 2, h / 2 - t1); Add(-s / 2, h / 2 - t1); Add(-s / 2, -h / 2 + t2); Add(-b2 / 2, -h / 2 + t2);
                    break;
                }
                case ProfileItem.ProfileItemTypeEnum.PROFILE_U:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_C:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_CC:
                {
                    double t = First("t"), tw = First("s", "t"), bb = Has("b") ? b : MinOf("b1", "b2"), e = Has("e") ? Raw("e") : MinOf("e1", "e2");
                    double x0 = -bb / 2, x1 = bb / 2;
                    Add(x0, -h / 2); Add(x1, -h / 2);
                    if (e > t) { Add(x1, -h / 2 + e); Add(x1 - t, -h / 2 + e); }
                    Add(e > t ? x1 - t : x1, -h / 2 + t); Add(x0 + tw, -h / 2 + t); Add(x0 + tw, h / 2 - t);
                    Add(e > t ? x1 - t : x1, h / 2 - t);
                    if (e > t) { Add(x1 - t, h / 2 - e); Add(x1, h / 2 - e); }
                    Add(x1, h / 2); Add(x0, h / 2);
                    break;
                }
                case ProfileItem.ProfileItemTypeEnum.PROFILE_L:
                {
                    double tf = First("t1", "t"), tw = First("t2", "t");
                    Add(-b / 2, -h / 2); Add(b / 2, -h / 2); Add(b / 2, -h / 2 + tf);
                    Add(-b / 2 + tw, -h / 2 + tf); Add(-b / 2 + tw, h / 2); Add(-b / 2, h / 2);
                    break;
                }
                case ProfileItem.ProfileItemTypeEnum.PROFILE_Z:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_ZZ:
                {
                    double t = First("t"), bb = Has("b") ? b : MinOf("b1", "b2");
                    Add(-bb + t / 2, -h / 2); Add(t / 2, -h / 2); Add(t / 2, h / 2 - t); Add(bb - t / 2, h / 2 - t);
                    Add(bb - t / 2, h / 2); Add(-t / 2, h / 2); Add(-t / 2, -h / 2 + t); Add(-bb + t / 2, -h / 2 + t);
                    break;
                }
                case ProfileItem.ProfileItemTypeEnum.PROFILE_T:
                {
                    double t = First("t"), s = First("s");
                    Add(-s / 2, -h / 2); Add(s / 2, -h / 2); Add(s / 2, h / 2 - t); Add(b / 2, h / 2 - t);
                    Add(b / 2, h / 2); Add(-b / 2, h / 2); Add(-b / 2, h / 2 - t); Add(-s / 2, h / 2 - t);
                    break;
                }
                case ProfileItem.ProfileItemTypeEnum.PROFILE_HK:
                {
                    double bb = Has("b") ? b : Math.Max(Raw("b1"), Raw("b2")), t1 = First("t1", "t"), t2 = First("t2", "t"), c = First("c");
                    double x = bb / 2;
                    Add(-x, -h / 2); Add(x, -h / 2); Add(x, -h / 2 + t2); Add(x - c, -h / 2 + t2); Add(x - c, h / 2 - t1);
                    Add(x, h / 2 - t1); Add(x, h / 2); Add(-x, h / 2); Add(-x, h / 2 - t1); Add(-x + c, h / 2 - t1);
                    Add(-x + c, -h / 2 + t2); Add(-x, -h / 2 + t2);
                    break;
                }
                case ProfileItem.ProfileItemTypeEnum.PROFILE_D:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_PD:
                {
                    double r = V("d") / 2;
                    for (int i = 0; i < CirclePoints && r > 0; i++)
                    {
                        double a = 2 * Math.PI * i / CirclePoints;
                        Add(r * Math.Cos(a), r * Math.Sin(a));
                    }
                    break;
                }
                default: // PL, P, CW and anything else: the bounding rectangle, if both sizes are known
                {
                    if (p.ProfileItemType == ProfileItem.ProfileItemTypeEnum.PROFILE_P && !Has("b") && !Has("b1")) b = h;
                    if (h > 0 && b > 0) { Add(-b / 2, -h / 2); Add(b / 2, -h / 2); Add(b / 2, h / 2); Add(-b / 2, h / 2); }
                    break;
                }
            }

            var result = new List<Point>();
            foreach (var q in pts)
            {
                var cp = new CrossSectionPoint(q[0], q[1], 0);
                if (result.Count == 0 || result[result.Count - 1] != cp) result.Add(cp);
            }
            if (result.Count > 1 && result[0] == result[result.Count - 1]) result.RemoveAt(result.Count - 1);
            return result;
        }
    }

    /// <summary>Reader of the .lis grammar described at the top of this file.</summary>
    internal static class LisFile
    {
        internal sealed class Item
        {
            public string Kind, Name;
            public Dictionary<string, string> Assignments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public List<KeyValuePair<string, double>> Pairs = new List<KeyValuePair<string, double>>();

            public double Number(string key)
            {
                if (Assignments.TryGetValue(key, out var s) && TryNum(s, out var v)) return v;
                foreach (var kv in Pairs) if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)) return kv.Value;
                return 0;
            }
        }

        /// <summary>The .lis files for a folder or file argument: the file itself, *.lis inside the
        /// folder, and files named "folder\*.lis" in the current directory (a Windows path written
        /// on a system whose separator is '/').</summary>
        public static List<string> Files(string folder)
        {
            var files = new List<string>();
            if (string.IsNullOrEmpty(folder)) return files;
            if (File.Exists(folder)) files.Add(folder);
            var dir = folder.Replace('\\', Path.DirectorySeparatorChar);
            if (Directory.Exists(dir)) files.AddRange(Directory.GetFiles(dir, "*.lis").OrderBy(f => f, StringComparer.Ordinal));
            if (Path.DirectorySeparatorChar != '\\')
                files.AddRange(Directory.GetFiles(".", "*.lis")
                    .Where(f => Path.GetFileName(f).StartsWith(folder.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal));
            return files.Select(Path.GetFullPath).Distinct().ToList();
        }

        public static List<Item> Read(IEnumerable<string> files)
        {
            var items = new List<Item>();
            foreach (var f in files) items.AddRange(Parse(ReadText(f)));
            return items;
        }

        private static string ReadText(string path)
        {
            Encoding enc;
            try { enc = Encoding.GetEncoding(1252); } catch (Exception) { enc = Encoding.UTF8; }
            return File.ReadAllText(path, enc);
        }

        private static bool TryNum(string s, out double v) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

        public static List<Item> Parse(string text)
        {
            var tokens = Tokenize(text);
            var items = new List<Item>();
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i];
                if ((t == "PROFILE_NAME" || t == "MATERIAL_NAME") && i + 2 < tokens.Count && tokens[i + 1] == "=" && tokens[i + 2].StartsWith("\""))
                {
                    var item = new Item { Kind = t, Name = tokens[i + 2].Trim('"') };
                    i += 3;
                    if (i < tokens.Count && tokens[i] == ";") i++;
                    if (i < tokens.Count && tokens[i] == "{") i = Block(tokens, i + 1, item);
                    else i--;
                    items.Add(item);
                }
            }
            return items;
        }

        // reads a block body starting after '{'; returns the index of its closing '}'
        private static int Block(List<string> tk, int i, Item item)
        {
            while (i < tk.Count && tk[i] != "}")
            {
                if (tk[i] == "{") { i = Block(tk, i + 1, item) + 1; continue; }
                if (i + 2 < tk.Count && tk[i + 1] == "=")
                {
                    item.Assignments[tk[i].Trim('"')] = tk[i + 2].Trim('"');
                    i += 3;
                    if (i < tk.Count && tk[i] == ";") i++;
                    continue;
                }
                if (tk[i].StartsWith("\"") && i + 1 < tk.Count && TryNum(tk[i + 1], out var v))
                {
                    item.Pairs.Add(new KeyValuePair<string, double>(tk[i].Trim('"'), v));
                    i += 2;
                    continue;
                }
                i++;
            }
            return i;
        }

        private static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '{' || c == '}' || c == ';' || c == '=') { tokens.Add(c.ToString()); i++; continue; }
                if (c == '"')
                {
                    int j = text.IndexOf('"', i + 1);
                    if (j < 0) j = text.Length - 1;
                    tokens.Add(text.Substring(i, j - i + 1));
                    i = j + 1;
                    continue;
                }
                int k = i;
                while (k < text.Length && !char.IsWhiteSpace(text[k]) && "{};=\"".IndexOf(text[k]) < 0) k++;
                tokens.Add(text.Substring(i, k - i));
                i = k;
            }
            return tokens;
        }
    }

    /// <summary>Symbols of the .lis parameter keys (the Property names the plug-in writes).</summary>
    internal static class PropertySymbols
    {
        private static readonly Dictionary<string, string> Map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["HEIGHT"] = "h", ["HEIGHT_1"] = "h1", ["HEIGHT_2"] = "h2",
            ["WIDTH"] = "b", ["WIDTH_1"] = "b1", ["WIDTH_2"] = "b2",
            ["FLANGE_WIDTH_1"] = "b1", ["FLANGE_WIDTH_2"] = "b2",
            ["WEB_THICKNESS"] = "s",
            ["FLANGE_THICKNESS"] = "t", ["FLANGE_THICKNESS_1"] = "t1", ["FLANGE_THICKNESS_2"] = "t2", ["FLANGE_THICKNES_2"] = "t2",
            ["PLATE_THICKNESS"] = "t",
            ["ROUNDING_RADIUS"] = "r", ["ROUNDING_RADIUS_1"] = "r1", ["ROUNDING_RADIUS_2"] = "r2",
            ["DIAMETER"] = "d", ["DIAMETER_1"] = "d1", ["DIAMETER_2"] = "d2",
            ["EDGE_FOLD"] = "e", ["EDGE_FOLD_1"] = "e1", ["EDGE_FOLD_2"] = "e2",
            ["CANTILEVER"] = "c",
            ["FLANGE_SLOPE_RATIO"] = "a", ["FLANGE_SLOPE_RATION"] = "a",
        };

        public static string Of(string property) => Map.TryGetValue(property, out var s) ? s : property.ToLowerInvariant();

        public static ProfileDefinition ToProfile(LisFile.Item item)
        {
            var def = new ProfileDefinition
            {
                Name = item.Name,
                Type = (ProfileItem.ProfileItemTypeEnum)(int)item.Number("TYPE"),
                SubType = (ProfileItem.ProfileItemSubTypeEnum)(int)item.Number("SUB_TYPE"),
            };
            foreach (var kv in item.Pairs)
                if (!def.Parameters.Any(p => p.Property == kv.Key)) def.Add(kv.Key, Of(kv.Key), kv.Value);
            return def;
        }
    }
}

namespace Tekla.Structures.CatalogInternal
{
    using Tekla.Structures.Catalogs;

    /// <summary>Imports the profile blocks of the .lis files in a folder into the catalog.</summary>
    public class ConflictHandler
    {
        private List<ProfileDefinition> pending = new List<ProfileDefinition>();

        public ConflictHandler() { }

        /// <summary>Reads the profile blocks of the folder's .lis files (see LisFile.Files);
        /// true if at least one was found.</summary>
        public bool dotInitializeImportProfilesFromFolder(string folder)
        {
            pending = LisFile.Read(LisFile.Files(folder))
                .Where(i => i.Kind == "PROFILE_NAME")
                .Select(PropertySymbols.ToProfile).ToList();
            return pending.Count > 0;
        }

        /// <summary>Puts the profiles read by the initialize call into the catalog (a name
        /// already there is replaced).</summary>
        public bool dotFinalizeImportProfilesFromFolder()
        {
            foreach (var def in pending) CatalogStore.PutProfile(def);
            bool any = pending.Count > 0;
            pending = new List<ProfileDefinition>();
            return any;
        }
    }
}
