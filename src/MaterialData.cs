/*
 * Builds the material description for one exported object and writes it to a binary stream. Each
 * instance starts from a Tekla analysis material or a catalogue material and then picks an AXIS
 * catalogue match. A saved recognition for the Tekla name comes first, then a match on the part's
 * strength class, then one on the material name; without any of these, the raw elastic properties
 * are kept. One static AxisMaterials instance serves every lookup. WriteData emits either the
 * chosen AXIS material's name, standard and type code or the full property block, depending on
 * IsAxisMaterial.
 */
using System.IO;
using System.Linq;
using Tekla.Structures.Model;

using TSC = Tekla.Structures.Catalogs;
using TSA = Tekla.Structures.Analysis;

namespace TeklaApiDLL
{
    /// <summary>
    /// Data of an AxisVM material
    /// </summary>
    internal class MaterialData
    {
        /// <summary>
        /// Whether the material already exists in the project
        /// </summary>
        public bool MaterialExists { get { return materialExists; } }
        /// <summary>
        /// The class of the material, it could be Concrete, Wood, Metal, Steel or NoClass (when theres no information about the type of material) 
        /// </summary>
        private RevitMaterialClass materialClass;
        /// <summary>
        /// The material's Poisson ratio
        /// </summary>
        private double poissonRatio;
        /// <summary>
        /// The young modulus of the material
        /// </summary>
        private double youngModulus;
        /// <summary>
        /// The thermal expansion coefficient of the material
        /// </summary>
        private double thermalExpansionCoefficient;
        /// <summary>
        /// The density of the material
        /// </summary>
        private double density;
        /// <summary>
        /// Shear modulus of the material
        /// </summary>
        private double shearModulus;
        /// <summary>
        /// The material's damping ratio
        /// </summary>
        private double dampingRatio;
        /// <summary>
        /// The name of the imported material
        /// </summary>
        public string Name { get; private set; } = "";
        private double concreteCompression;
        private double concreteShearReduction;
        private double metalReductionFactor;
        private double metalResistanceCalculationStrength;
        private double minimumTensileStrength;
        private double minimumYieldStress;
        private double woodBendingStrength;
        private double woodParallelCompressionStrength;
        private double woodParallelShearStrength;
        private double woodPerpendicularCompressionStrength;
        private double woodPerpendicularShearStrength;
        /// <summary>
        /// Static, so the XML resource is parsed once when the class is first used, and all
        /// instances share it.
        /// </summary>
        private static AxisMaterials axisMats = new AxisMaterials();

        /// <summary>
        /// Selects the layout WriteData uses; set true only when a saved recognition or a catalogue
        /// match is found.
        /// </summary>
        public bool IsAxisMaterial;
        public MaterialRecognitionType MatRecType;
        /// <summary>
        /// Starts as an empty instance and is replaced by the saved or matched material when one is
        /// found.
        /// </summary>
        public AxisMaterial AssignedMaterial = new AxisMaterial();
        private string woodGrade = "";
        private string woodSpecies = "";
        /// <summary>
        /// True by default; only the catalogue constructor clears it, when the material name is
        /// unknown, and then no other field is set.
        /// </summary>
        private bool materialExists = true;

        internal void WriteData(BinaryWriter bw)
        {
            // Field order defines the binary layout: existence flag, name, IsAxisMaterial, then
            // one of two blocks. For a missing material this writes false, an empty name, false
            // and a property block of zeros and empty strings.
            bw.Write(MaterialExists);
            // A matched material is written under its AXIS name rather than the Tekla name.
            if (IsAxisMaterial)
                Utils.WriteStr(AssignedMaterial.Name, bw);
            else
                Utils.WriteStr(Name, bw);
            bw.Write(IsAxisMaterial);
            if (!IsAxisMaterial)
            {
                bw.Write((int)materialClass);
                bw.Write(poissonRatio);
                bw.Write(youngModulus);
                bw.Write(thermalExpansionCoefficient);
                bw.Write(density);
                bw.Write(shearModulus);
                bw.Write(dampingRatio);
                bw.Write(concreteCompression);
                bw.Write(concreteShearReduction);
                bw.Write(metalReductionFactor);
                bw.Write(metalResistanceCalculationStrength);
                bw.Write(minimumTensileStrength);
                bw.Write(minimumYieldStress);
                bw.Write(woodBendingStrength);
                Utils.WriteStr(woodGrade, bw);
                bw.Write(woodParallelCompressionStrength);
                bw.Write(woodParallelShearStrength);
                bw.Write(woodPerpendicularCompressionStrength);
                bw.Write(woodPerpendicularShearStrength);
                Utils.WriteStr(woodSpecies, bw);
            }
            else
            {
                // The standard goes out as its enum integer, followed by the type code read from
                // the resource.
                bw.Write((int)AssignedMaterial.ExportStandard);
                bw.Write(AssignedMaterial.TypeCode);
            }
        }
        internal MaterialData(TSA.AnalysisMaterial material, MaterialRecognitionData materialRecognitionData, Part part)
        {
            // Analysis materials supply their own damping factor; the catalogue path passes 0
            // instead.
            InitializeMaterialData(material.Name, Utils.ConvertMaterialTo<RevitMaterialClass>(material.MaterialType), material.ModulusOfElasticity, material.Density, material.PoissonsRatio, material.ThermalDilatation, material.DampingFactor, part, materialRecognitionData);
        }
        internal MaterialData(Material material, MaterialRecognitionData materialRecognitionData, Part part)
        {
            // When the catalogue has no such material, initialization is skipped, leaving Name
            // empty and IsAxisMaterial false.
            materialExists = GetMaterialItem(material, out TSC.MaterialItem item);
            if (materialExists)
            {
                // The catalogue's PlateDensity serves as the density.
                InitializeMaterialData(item.MaterialName, Utils.ConvertMaterialTo<RevitMaterialClass>(item.Type), item.ModulusOfElasticity, item.PlateDensity, item.PoissonsRatio, item.ThermalDilatation, 0, part, materialRecognitionData);
            }
        }

        private void InitializeMaterialData(string teklaName, RevitMaterialClass materialClass, double modulusOfElasticity, double density, double poissonRatio, double thermalDilatation, double dampingFactor, Part part, MaterialRecognitionData materialRecognitionData)
        {
            Name = teklaName;
            AxisMaterial axisMaterial = null;
            bool ok = false;
            // The strength class report property is tried first. If there is no part, the property
            // is missing or no match is found, ok stays false and the Tekla name is tried next.
            if (part != null)
            {
                string strengthClass = "";
                if (part.GetReportProperty("MATERIAL.STRENGTH_CLASS", ref strengthClass))
                    ok = axisMats.GetMaterial(strengthClass, out axisMaterial);
            }
            if (!ok)
                ok = axisMats.GetMaterial(Name, out axisMaterial);
            // A saved recognition wins even over a fresh catalogue match. It is matched on the
            // exact Tekla name, whereas AxisMaterials lookups ignore case, and only the first
            // saved entry for the name is used.
            if (materialRecognitionData != null && materialRecognitionData.List.Where(x => x.TeklaName == teklaName).Any())
            {
                var savedRecognition = materialRecognitionData.List.Where(x => x.TeklaName == teklaName).First();
                AssignedMaterial = savedRecognition.AxisMaterial;
                MatRecType = savedRecognition.RecognitionType;
                IsAxisMaterial = true;
            }
            else if (ok)
            {
                AssignedMaterial = axisMaterial;
                MatRecType = MaterialRecognitionType.Auto;
                IsAxisMaterial = true;
            }
            else
            {
                // Physical properties are stored only on this path; after a match they stay zero,
                // since WriteData then skips them.
                this.materialClass = materialClass;
                youngModulus = modulusOfElasticity;
                this.density = density;
                this.poissonRatio = poissonRatio;
                thermalExpansionCoefficient = thermalDilatation;
                dampingRatio = dampingFactor;
            }
        }
        private bool GetMaterialItem(Material material, out TSC.MaterialItem materialItem)
        {
            // The name is checked before Select is called; for an unknown material string the out
            // value is null and the result false.
            if (!Utils.MaterialNameExists(material.MaterialString))
            {
                materialItem = null;
                return false;
            }
            materialItem = new TSC.MaterialItem();
            materialItem.Select(material.MaterialString);
            return true;
        }
    }
}
