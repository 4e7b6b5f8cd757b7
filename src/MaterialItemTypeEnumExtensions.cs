/*
 * Maps a Tekla catalog material type to the heading text that FillTreeView uses to group catalog
 * materials.
 */
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    internal static class MaterialItemTypeEnumExtensions
    {
        /// <summary>
        /// Values not listed here fall back to "Unknown", so they share a tree group with
        /// MATERIAL_UNKNOWN.
        /// </summary>
        public static string ToFriendlyString(this MaterialItem.MaterialItemTypeEnum materialType)
        {
            // Each listed type has its own fixed label.
            switch (materialType)
            {
                case MaterialItem.MaterialItemTypeEnum.MATERIAL_UNKNOWN: return "Unknown";
                case MaterialItem.MaterialItemTypeEnum.MATERIAL_STEEL: return "Steel";
                case MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE: return "Concrete";
                case MaterialItem.MaterialItemTypeEnum.MATERIAL_TIMBER: return "Timber";
                case MaterialItem.MaterialItemTypeEnum.MATERIAL_MISC: return "Miscellaneous";
                case MaterialItem.MaterialItemTypeEnum.MATERIAL_REBAR: return "Rebar";
                case MaterialItem.MaterialItemTypeEnum.MATERIAL_REBAR_MESH: return "Rebar Mesh";
            }
            return "Unknown";
        }
    }
}
