namespace TeklaApiDLL
{
    using System.Globalization;
    using System.IO;
    using TSC = Tekla.Structures.Catalogs;
    using static TeklaApiDLL.Utils;

    /// <summary>
    /// Holds one material read from the AxisVM exchange file. The import dialog maps it to a
    /// Tekla catalog material (AssignedMaterial) or marks it to be created in the catalog
    /// (CreateMaterial); the elements then take the assigned material's name, else this name.
    /// <para>
    /// Record layout (read by ReadData; strings as Utils.WriteStr writes them, all values little
    /// endian). It is the material record of the export (MaterialData.WriteData) with both of its
    /// branches present, because the import needs the library identity and the properties of
    /// every material. The export's leading "exists" flag, its "class" field (replaced by the
    /// type code) and its unused tail (shear modulus, damping, strengths, wood texts) are left
    /// out:
    /// <code>
    /// str  name            material name
    /// bool isAxisMaterial  true: a material of AxisVM's library (name, standard and type code
    ///                      identify it, as in the export)
    /// i32  standard        design code in AxisVM's numbering (AxisStandardImport, the Standard
    ///                      attribute of the material library), 0 = none
    /// i32  typeCode        AxisMaterialType: 0 misc, 1 steel, 2 concrete, 3 timber,
    ///                      4 aluminium, 5 brick, 100 rebar (other codes are read as misc)
    /// f64  poisson         Poisson's ratio
    /// f64  E               modulus of elasticity, N/mm²
    /// f64  alpha           thermal dilatation, 1/°C
    /// f64  density         kg/m³
    /// </code>
    /// The values are kept in these units. The Tekla catalog gets E × 1000 (kN/m²), both in the
    /// material file written here and when ImportFromAxis updates an existing catalog material.
    /// </para>
    /// </summary>
    internal class MaterialImport
    {
        #region Fields

        private readonly MaterialRecognitionData materialRecognitionData;
        private bool isAxisMaterial;
        private AxisStandardImport standard;
        private int typeCode;

        #endregion Fields

        #region Properties

        /// <summary>
        /// 1-based position of the record in the file, the index that elements refer to. The
        /// placeholder in slot 0 keeps 0.
        /// </summary>
        public int MaterialIndex { get; private set; }

        public string Name { get; private set; } = "";

        /// <summary>
        /// The Tekla catalog material the elements get; null while the material is not mapped.
        /// </summary>
        public TSC.MaterialItem AssignedMaterial { get; set; }

        public MaterialRecognitionType MatRecType { get; set; } = MaterialRecognitionType.Auto;

        /// <summary>
        /// Set by the dialog: the material is written to the catalog with the file's properties.
        /// </summary>
        public bool CreateMaterial { get; set; }

        public double Density { get; private set; }

        public double ModulusOfElasticity { get; private set; }

        public double PoissonRatio { get; private set; }

        public double ThermalDilatation { get; private set; }

        public AxisMaterialType MaterialTypeImport { get; private set; } = AxisMaterialType.MATERIAL_MISC;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The saved recognitions are used by ReadData to pre-assign a Tekla material. Without
        /// ReadData the object is the empty placeholder (index 0, no name, nothing assigned).
        /// </summary>
        internal MaterialImport(MaterialRecognitionData materialRecognitionData)
        {
            this.materialRecognitionData = materialRecognitionData;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Reads one record in the layout of the class comment. After reading, the material is
        /// assigned from a saved recognition of the same AxisVM material, else from the catalog
        /// material of the same name, else it stays unassigned.
        /// </summary>
        internal void ReadData(BinaryReader br, int index)
        {
            MaterialIndex = index;
            Name = ReadStr(br);
            isAxisMaterial = br.ReadBoolean();
            standard = (AxisStandardImport)br.ReadInt32();
            typeCode = br.ReadInt32();
            PoissonRatio = br.ReadDouble();
            ModulusOfElasticity = br.ReadDouble();
            ThermalDilatation = br.ReadDouble();
            Density = br.ReadDouble();

            // Codes outside the enum are shown with the miscellaneous materials, so the user can
            // still map them. Rebar is kept, its group is hidden in the dialog.
            MaterialTypeImport = System.Enum.IsDefined(typeof(AxisMaterialType), typeCode)
                ? (AxisMaterialType)typeCode
                : AxisMaterialType.MATERIAL_MISC;

            PreAssignMaterial();
        }

        /// <summary>
        /// The AxisVM library material this record names, in the form the material recognitions
        /// keep; null for a material that is not from the library or has no design code.
        /// </summary>
        internal AxisMaterial GetAxisMaterial()
        {
            if (!isAxisMaterial || !TryGetAxisStandard(standard, out AxisStandard axisStandard))
                return null;

            return new AxisMaterial() { Name = Name, TypeCode = typeCode, ExportStandard = axisStandard };
        }

        /// <summary>
        /// Group title of the material in the import dialog. Types without a title (rebar) give
        /// "Nope", a group that the dialog leaves out.
        /// </summary>
        internal string TypeCodeStr()
        {
            int code = (int)MaterialTypeImport;
            if (code >= 0 && code < AxisMaterials.MaterialTypeNames.Count)
                return AxisMaterials.MaterialTypeNames[code];
            return "Nope";
        }

        /// <summary>
        /// Writes one block of the Tekla material import file ("MATERIAL DATABASE EXPORT VERSION
        /// = 1", the header is written by the caller), in the form of the profile blocks:
        /// <code>
        /// MATERIAL_NAME = "S235";
        /// {
        /// TYPE = 1;
        /// "PROFILE_DENSITY" 7.85000E+003
        /// "PLATE_DENSITY" 7.85000E+003
        /// "MODULUS_OF_ELASTICITY" 2.10000E+008
        /// "POISSONS_RATIO" 3.00000E-001
        /// "THERMAL_DILATATION" 1.20000E-005
        /// }
        /// </code>
        /// TYPE is the catalog type (MaterialCatalogType), E is written × 1000 (kN/m²) as for the
        /// catalog materials that the import updates.
        /// </summary>
        internal void WriteDataToLisFile(StreamWriter sw)
        {
            sw.WriteLine("MATERIAL_NAME = \"{0}\";", Name);
            sw.WriteLine("{");
            sw.WriteLine("TYPE = {0};", (int)GetCatalogType());
            WriteLisValue(sw, "PROFILE_DENSITY", Density);
            WriteLisValue(sw, "PLATE_DENSITY", Density);
            WriteLisValue(sw, "MODULUS_OF_ELASTICITY", ModulusOfElasticity * 1000);
            WriteLisValue(sw, "POISSONS_RATIO", PoissonRatio);
            WriteLisValue(sw, "THERMAL_DILATATION", ThermalDilatation);
            sw.WriteLine("}");
        }

        private static void WriteLisValue(StreamWriter sw, string key, double value)
        {
            sw.WriteLine("\"{0}\" {1}", key, value.ToString("E5", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Aluminium and brick have no catalog type of their own and go to miscellaneous.
        /// </summary>
        private MaterialCatalogType GetCatalogType()
        {
            switch (MaterialTypeImport)
            {
                case AxisMaterialType.MATERIAL_STEEL: return MaterialCatalogType.MATERIAL_STEEL;
                case AxisMaterialType.MATERIAL_CONCRETE: return MaterialCatalogType.MATERIAL_CONCRETE;
                case AxisMaterialType.MATERIAL_TIMBER: return MaterialCatalogType.MATERIAL_TIMBER;
                case AxisMaterialType.MATERIAL_REBAR: return MaterialCatalogType.MATERIAL_REBAR;
                default: return MaterialCatalogType.MATERIAL_MISC;
            }
        }

        /// <summary>
        /// A saved recognition wins over a catalog material of the same name, as on the export
        /// side, and keeps its recognition type. A recognition whose Tekla material is no longer
        /// in the catalog is passed over.
        /// </summary>
        private void PreAssignMaterial()
        {
            AxisMaterial axisMaterial = GetAxisMaterial();
            if (axisMaterial != null && materialRecognitionData != null
                && materialRecognitionData.HasMaterial(axisMaterial.Name, axisMaterial.TypeCode, axisMaterial.ExportStandard))
            {
                // The last match is the most recently saved one.
                MaterialRecognition recognition = materialRecognitionData.List.FindLast(x =>
                    x.AxisMaterial != null
                    && x.AxisMaterial.Name == axisMaterial.Name
                    && x.AxisMaterial.TypeCode == axisMaterial.TypeCode
                    && x.AxisMaterial.ExportStandard == axisMaterial.ExportStandard);

                if (TryGetCatalogMaterial(recognition.TeklaName, out TSC.MaterialItem recognized))
                {
                    AssignedMaterial = recognized;
                    MatRecType = recognition.RecognitionType;
                    return;
                }
            }

            if (TryGetCatalogMaterial(Name, out TSC.MaterialItem sameName))
            {
                AssignedMaterial = sameName;
                MatRecType = MaterialRecognitionType.Auto;
            }
        }

        private static bool TryGetCatalogMaterial(string materialName, out TSC.MaterialItem materialItem)
        {
            materialItem = null;
            if (string.IsNullOrEmpty(materialName) || !MaterialNameExists(materialName))
                return false;

            materialItem = new TSC.MaterialItem();
            materialItem.Select(materialName);
            return true;
        }

        /// <summary>
        /// Converts the file's standard code the way the material library loader
        /// (AxisMaterials.GetStandard) files the same code, so the AxisMaterial built here equals
        /// the library's and the recognitions saved on export match: code 6 (DIN2) and codes the
        /// loader does not know go to Eurocode. Only "no standard" has no AxisStandard.
        /// </summary>
        private static bool TryGetAxisStandard(AxisStandardImport standardImport, out AxisStandard axisStandard)
        {
            switch (standardImport)
            {
                case AxisStandardImport.easNone: axisStandard = AxisStandard.easNone; return false;
                case AxisStandardImport.easMSZ: axisStandard = AxisStandard.easMSZ; return true;
                case AxisStandardImport.easEC: axisStandard = AxisStandard.easEC; return true;
                case AxisStandardImport.easDIN1: axisStandard = AxisStandard.easDIN; return true;
                case AxisStandardImport.easSTAS: axisStandard = AxisStandard.easSTAS; return true;
                case AxisStandardImport.easNEN: axisStandard = AxisStandard.easNEN; return true;
                case AxisStandardImport.easSIA: axisStandard = AxisStandard.easSIA; return true;
                case AxisStandardImport.easEC_D: axisStandard = AxisStandard.easEC_D; return true;
                case AxisStandardImport.easITA: axisStandard = AxisStandard.easITA; return true;
                case AxisStandardImport.easEC_A: axisStandard = AxisStandard.easEC_A; return true;
                case AxisStandardImport.easEC_UK: axisStandard = AxisStandard.easEC_UK; return true;
                case AxisStandardImport.easEC_NL: axisStandard = AxisStandard.easEC_NL; return true;
                case AxisStandardImport.easEC_FIN: axisStandard = AxisStandard.easEC_FIN; return true;
                case AxisStandardImport.easEC_HU: axisStandard = AxisStandard.easEC_HU; return true;
                case AxisStandardImport.easEC_RO: axisStandard = AxisStandard.easEC_RO; return true;
                case AxisStandardImport.easEC_CZ: axisStandard = AxisStandard.easEC_CZ; return true;
                case AxisStandardImport.easEC_B: axisStandard = AxisStandard.easEC_B; return true;
                case AxisStandardImport.easEC_PL: axisStandard = AxisStandard.easEC_PL; return true;
                case AxisStandardImport.easEC_DK: axisStandard = AxisStandard.easEC_DK; return true;
                case AxisStandardImport.easEC_S: axisStandard = AxisStandard.easEC_S; return true;
                case AxisStandardImport.easUS: axisStandard = AxisStandard.easUS; return true;
                case AxisStandardImport.easCA_NBCC1995: axisStandard = AxisStandard.easCA_NBCC1995; return true;
                case AxisStandardImport.easCA_NBCC_2010: axisStandard = AxisStandard.easCA_NBCC_2010; return true;
                case AxisStandardImport.easCA_CSA_S6_06: axisStandard = AxisStandard.easCA_CSA_S6_06; return true;
                default: axisStandard = AxisStandard.easEC; return true;
            }
        }

        #endregion Methods
    }
}
