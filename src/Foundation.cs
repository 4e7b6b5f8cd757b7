using System.IO;

namespace TeklaApiDLL
{
    /// <summary>
    /// Foundation block at the end of each support record. It is read only to reach the next
    /// record. Layout: Boolean hasFoundation; if true: Int32 kind, then Double width, length and
    /// height in metres.
    /// </summary>
    internal class Foundation
    {
        internal void ReadData(BinaryReader br)
        {
            if (!br.ReadBoolean())
            {
                return;
            }
            br.ReadInt32();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
        }
    }
}
