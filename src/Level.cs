/*
 * Writes the unique id, the numeric id as text and the name through Utils.WriteStr, then the
 * elevation divided by 1000, so 3500 becomes 3.5.
 */
using System.IO;

namespace TeklaApiDLL
{
    internal struct Level
    {
        public double Elevation;
        public string UniqueId;
        public int Id;
        public string Name;

        internal void WriteData(BinaryWriter bw)
        {

            Utils.WriteStr(UniqueId, bw);
            Utils.WriteStr(Id.ToString(), bw);
            Utils.WriteStr(Name, bw);
            bw.Write(Elevation / 1000);
        }
    }
}
