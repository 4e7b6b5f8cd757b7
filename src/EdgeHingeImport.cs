/*
 * Reads one edge hinge entry from a binary stream: a region index, a curve, then six type/value
 * pairs.
 */
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Geometry3d;

namespace TeklaApiDLL {
    class EdgeHingeImport {
        private enum RacsTipus
        {
            racsNormal = 0,
            racsHuzas = 1,
            racsNyomas = 2
        };

        RacsTipus[] MerevsegTipus = new RacsTipus[6];

        public int RegionIndex;
        public double[] MerevsegErtekek = new double[6];
        public ICurve curve;

        internal EdgeHingeImport() {
        }

        /// <summary>
        /// Reads an int, then a curve resolved against the shared vertex list, then an int type and
        /// a double value for each of six slots. Ints outside 0 to 2 are cast to the enum without
        /// error.
        /// </summary>
        internal void ReadData(BinaryReader br, List<Point> vertices) {
            RegionIndex = br.ReadInt32();

            curve = Utils.ReadCurve(br, vertices);

            for (int i = 0; i < MerevsegTipus.Length; ++i) {
                MerevsegTipus[i] = (RacsTipus)br.ReadInt32();
                MerevsegErtekek[i] = br.ReadDouble();
            }
        }
    }
}
