/*
 * Writes six degrees of freedom in the order Ux, Uy, Uz, Rx, Ry, Rz. Each one is written as its
 * connectivity type cast to int, followed by its Spring value, so readers must expect this exact
 * interleaving.
 */
using System.IO;

namespace TeklaApiDLL
{
    internal class Release
    {
        public Stiffness Ux;
        public Stiffness Uy;
        public Stiffness Uz;
        public Stiffness Rx;
        public Stiffness Ry;
        public Stiffness Rz;


        internal void WriteData(BinaryWriter bw)
        {
            bw.Write((int)Ux.ConnectivityType);
            bw.Write(Ux.Spring);
            bw.Write((int)Uy.ConnectivityType);
            bw.Write(Uy.Spring);
            bw.Write((int)Uz.ConnectivityType);
            bw.Write(Uz.Spring);
            bw.Write((int)Rx.ConnectivityType);
            bw.Write(Rx.Spring);
            bw.Write((int)Ry.ConnectivityType);
            bw.Write(Ry.Spring);
            bw.Write((int)Rz.ConnectivityType);
            bw.Write(Rz.Spring);
        }
    }
}
