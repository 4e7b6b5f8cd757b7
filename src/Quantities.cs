/*
 * Holds element counts read from a binary stream as seven consecutive Int32 values.
 */
using System.IO;

namespace TeklaApiDLL
{
    struct Quantities
    {
        public int BeamCount;
        public int ColumnCount;
        public int WallCount;
        public int SlabCount;
        public int NodalSupportCount;

        public int LinearSupportCount;
        public int AreaSupportCount;

        internal void ReadData(BinaryReader br)
        {
            BeamCount = br.ReadInt32();
            ColumnCount = br.ReadInt32();
            // Slab count comes before wall count in the stream, unlike the field order, so these
            // reads must keep this order.
            SlabCount = br.ReadInt32();
            WallCount = br.ReadInt32();
            NodalSupportCount = br.ReadInt32();
            LinearSupportCount = br.ReadInt32();
            AreaSupportCount = br.ReadInt32();
        }
        /// <summary>
        /// Linear and area support counts are not added here.
        /// </summary>
        internal int QuantitiesSum()
        {
            return BeamCount + ColumnCount + WallCount + SlabCount + NodalSupportCount;
        }
    }
}
