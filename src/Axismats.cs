/*
 * Loads a catalogue of AXIS materials from an embedded XML resource and keeps material
 * recognitions that persist as JSON. AxisMaterials parses the resource in its constructor into a
 * flat list of name, type code and standard. It then answers lookups by name, standard or type
 * code against that list. MaterialRecognitionData holds MaterialRecognition entries, each pairing
 * a Tekla material name with an AxisMaterial and a recognition type; it sets Changed on each edit
 * and overrides the clear, copy, save and load members of PersistentClass. AxisMaterial and
 * MaterialRecognition are data contracts, so their fields make up the saved JSON shape.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;

namespace TeklaApiDLL
{
    [DataContract]
    internal class AxisMaterial
    {
        [DataMember]
        public string Name;
        [DataMember]
        public int TypeCode;
        [DataMember]
        public AxisStandard ExportStandard;
    }
    internal class AxisMaterials
    {
        public static List<string> Titles = new List<string>() { "Eurocode", "DIN", "Hungarian standard", "STAS", "NEN", "SIA", "Italian standard", "Eurocode [A]",
            "Eurocode [D]", "Eurocode [UK]", "Eurocode [NL]", "Eurocode [B]", "Eurocode [FIN]", "Eurocode [HU]", "Eurocode [RO]", "Eurocode [CZ]", "Eurocode [SK]", "Eurocode [PL]",
            "Eurocode [DK]", "Eurocode [S]", "US", "Canadian / NBCC 1995", "Canadian / NBCC 2010", "Canadian / SCA S6-06" };

        public static List<string> MaterialTypeNames = new List<string>() { "Miscellaneous", "Steel", "Concrete", "Wood", "Aluminium", "Brick" };

        /// <summary>
        /// Filled only by LoadFromXML, with one entry per material element of each standard group,
        /// so the same name can appear once per standard.
        /// </summary>
        public List<AxisMaterial> materials = new List<AxisMaterial>();

        internal AxisMaterials()
        {
            // Parsing happens here, so each new instance rereads the resource, and lookups work as
            // soon as construction returns.
            LoadFromXML();
        }

        private AxisStandard GetStandard(string code)
        {
            // Maps the numeric Standard attribute of a resource group to the enum. Unknown codes,
            // including the unlisted "6", fall through to easEC, so materials of such a group are
            // filed under Eurocode together with those of code "2".
            switch(code)
            {
                case "1": return AxisStandard.easMSZ;
                case "2": return AxisStandard.easEC;
                case "3": return AxisStandard.easDIN;
                case "4": return AxisStandard.easSTAS;
                case "5": return AxisStandard.easNEN;
                case "7": return AxisStandard.easSIA;
                case "8": return AxisStandard.easEC_D;
                case "9": return AxisStandard.easITA;
                case "10": return AxisStandard.easEC_A;
                case "11": return AxisStandard.easEC_UK;
                case "12": return AxisStandard.easEC_NL;
                case "13": return AxisStandard.easEC_FIN;
                case "14": return AxisStandard.easEC_HU;
                case "15": return AxisStandard.easEC_RO;
                case "16": return AxisStandard.easEC_CZ;
                case "17": return AxisStandard.easEC_B;
                case "18": return AxisStandard.easEC_PL;
                case "19": return AxisStandard.easEC_DK;
                case "20": return AxisStandard.easEC_S;
                case "21": return AxisStandard.easUS;
                case "22": return AxisStandard.easCA_NBCC1995;
                case "23": return AxisStandard.easCA_NBCC_2010;
                case "24": return AxisStandard.easCA_CSA_S6_06;
                default : return AxisStandard.easEC;
            }
        }
        private void LoadFromXML()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Properties.Resources.Axismats);
            // Walks the tree by NextSibling: the root's children are standard groups and each
            // group's children are materials. A root with no children gives a null start node, and
            // the loop adds nothing.
            XmlNode node = doc.DocumentElement.ChildNodes[0];
            while (node != null)
            {
                // A group without a Standard attribute gets null from the indexer and throws here;
                // every material in a group inherits that group's standard.
                string standardCode = node.Attributes["Standard"].Value;
                AxisStandard standard = GetStandard(standardCode);
                XmlNode childnode = node.ChildNodes[0];
                while (childnode != null)
                {
                    AxisMaterial mat = new AxisMaterial();
                    mat.Name = childnode.InnerText;
                    mat.ExportStandard = standard;
                    // int.Parse throws on a missing or non-numeric TypeCode, and the exception
                    // leaves the constructor.
                    mat.TypeCode = int.Parse(childnode.Attributes["TypeCode"].Value);
                    materials.Add(mat);
                    childnode = childnode.NextSibling;
                }
                node = node.NextSibling;
            }
        }

        internal IEnumerable<AxisMaterial> GetMaterialsOf()
        {
            // ToArray copies the list, so callers get a snapshot that does not follow later
            // changes to the list, though the AxisMaterial objects themselves are shared.
            return materials.ToArray();
        }

        /// <summary>
        /// Gets the material with the given name and the lowest standard
        /// </summary>
        /// <param name="name">Name of the material</param>
        /// <param name="axisMaterial">The output AxisMaterial, null if not found</param>
        /// <returns>True, if the material was found, otherwise false</returns>
        internal bool GetMaterial(string name, out AxisMaterial axisMaterial)
        {
            // The existence check and the selection below are both case insensitive.
            if (!materials.Exists(x => x.Name.ToLower() == name.ToLower()))
            {
                // The out value is null whenever the result is false.
                axisMaterial = null;
                return false;
            }
            // Example: if a name is listed under two standards, both entries are collected, Min
            // keeps the one with the smaller enum value, and FirstOrDefault takes the earliest in
            // load order if several share that standard.
            var mats = materials.Where(x => x.Name.ToLower() == name.ToLower()).ToList();
            var minStandard = mats.Min(x => x.ExportStandard);
            axisMaterial = mats.Where(x => x.ExportStandard == minStandard).FirstOrDefault();
            return true;
        }

        internal IEnumerable<AxisMaterial> GetMaterialsOf(AxisStandard Standard)
        {
            // A lazy query over the live list: it runs when enumerated, so it reflects the list at
            // that time and yields an empty sequence, not null, when nothing matches.
            return materials.Where(x => x.ExportStandard == Standard);
        }

        internal IEnumerable<AxisMaterial> GetMaterialsOf(int TypeCode)
        {
            return materials.Where(x => x.TypeCode == TypeCode);
        }

        internal IEnumerable<AxisMaterial> GetMaterialsOf(AxisStandard Standard, int TypeCode)
        {
            // Both the type code and the standard must match.
            return materials.Where(
                x => x.TypeCode == TypeCode &&
                x.ExportStandard == Standard);
        }
    }

    /// <summary>
    /// A class that holds all the material recognition data 
    /// </summary>
    [DataContract]
    internal class MaterialRecognitionData : PersistentClass
    {
        /// <summary>
        /// All the saved recognitions
        /// </summary>
        [DataMember]
        public List<MaterialRecognition> List = new List<MaterialRecognition>();

        public MaterialRecognitionData(string filename) : base(filename) { }

        /// <summary>
        /// Adds material recognition data to the list
        /// </summary>
        /// <param name="data">recognition data</param>
        public void AddData(MaterialRecognition data)
        {
            // Replaces by Tekla name: an existing entry is removed and the new one appended, so
            // the entry moves to the end. The match is exact and case sensitive, and only the
            // first matching entry is removed.
            if (HasMaterial(data.TeklaName))
                List.RemoveAt(List.FindIndex(x => x.TeklaName == data.TeklaName));
            List.Add(data);
            Changed = true;
        }
        public override void Clear()
        {
            List.Clear();
            Changed = true;
        }
        protected override void CopyItemsFrom(PersistentClass other)
        {
            // Appends without clearing or removing duplicates, and leaves Changed untouched; a
            // caller wanting replacement calls Clear first, as LoadData does.
            if (other is MaterialRecognitionData otherRecognitionData)
                List.AddRange(otherRecognitionData.List);
        }
        protected override void SaveData(string fileName)
        {
            using (FileStream stream = File.Create(fileName, 1024, FileOptions.None))
            {
                // Serializes using the runtime type, writing this whole object, List included, as
                // JSON; File.Create overwrites any existing file.
                var serializer = new DataContractJsonSerializer(GetType());
                serializer.WriteObject(stream, this);
            }
        }
        protected override void LoadData(string fileName)
        {
            // A missing or zero-length file leaves the current list and Changed unchanged.
            if (!File.Exists(fileName) || new FileInfo(fileName).Length == 0)
                return;
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var serializer = new DataContractJsonSerializer(typeof(MaterialRecognitionData));
                // A result of another type, or null, is ignored; malformed JSON makes ReadObject
                // throw.
                if (!(serializer.ReadObject(stream) is MaterialRecognitionData materialRecognitionData))
                    return;
                Clear();
                CopyItemsFrom(materialRecognitionData);
                // Clear sets Changed, so it is reset here to mark the in-memory list as matching
                // the file.
                Changed = false;
            }
        }
        /// <summary>
        /// Gets a value that indicates whether the given item exists in the List
        /// </summary>
        /// <param name="teklaName">Name of Tekla material</param>
        /// <returns>The result of checking if the element exists in the list</returns>
        public bool HasMaterial(string teklaName)
        {
            foreach (var item in List)
            {
                // Exact, case sensitive comparison; the first match ends the scan.
                if (item.TeklaName == teklaName)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Gets a value that indicates whether the given item exists in the List
        /// </summary>
        /// <param name="axisName">Name of AXIS material</param>
        /// <param name="axisTypeCode">TypeCode of AXIS material</param>
        /// <param name="axisStandard">Standard of AXIS material</param>
        /// <returns>The result of checking if the element exists in the list</returns>
        public bool HasMaterial(string axisName, int axisTypeCode, AxisStandard axisStandard)
        {
            foreach (var item in List)
            {
                // Entries without an AxisMaterial are skipped; name, type code and standard must
                // all be equal.
                if (item.AxisMaterial != null)
                    if (item.AxisMaterial.Name == axisName && item.AxisMaterial.TypeCode == axisTypeCode && item.AxisMaterial.ExportStandard == axisStandard)
                        return true;
            }
            return false;
        }
    }

    /// <summary>
    /// This class stores material recognitions
    /// </summary>
    [DataContract]
    internal class MaterialRecognition
    {
        /// <summary>
        /// Name of Tekla material
        /// </summary>
        [DataMember]
        public string TeklaName;
        [DataMember]
        public AxisMaterial AxisMaterial;
        [DataMember]
        public MaterialRecognitionType RecognitionType;
        public MaterialRecognition(string teklaName, AxisMaterial axisMaterial, MaterialRecognitionType type)
        {
            TeklaName = teklaName;
            AxisMaterial = axisMaterial;
            RecognitionType = type;
        }
    }
}
