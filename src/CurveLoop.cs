/*
 * A list of curves forming one face loop, with hole and planar flags, serialized as six booleans
 * followed by the curves.
 */
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Geometry3d;

namespace TeklaApiDLL {
    class CurveLoop {
        private List<ICurve> curves = new List<ICurve>();
        private bool isHole;

        internal CurveLoop(bool isHole) {
            this.isHole = isHole;
        }

        internal void AddCurves(List<ICurve> curves) {
            foreach (var curve in curves) {
                this.curves.Add(curve);
            }
        }

        internal void WriteData(BinaryWriter bw) {
            bw.Write(isHole);
            bw.Write(IsPlanar);
            // The four further flags are always written as false.
            bw.Write(false);
            bw.Write(false);
            bw.Write(false);
            bw.Write(false);
            Utils.WriteCurves(curves, bw);
        }

        /// <summary>
        /// Returns the live list, so a caller's changes affect what WriteData writes.
        /// </summary>
        internal List<ICurve> GetCurves() {
            return curves;
        }

        public bool IsPlanar { get; set; } = true;
    }
}
