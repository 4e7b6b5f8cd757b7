/*
 * Export record for an edge hinge: the base record, then a two-point line from the hinge's start
 * to its end, then the hinge's own data.
 */
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Geometry3d;

namespace TeklaApiDLL {
    class EdgeHingeData : ExportData {
        protected List<Point> curvePoints;
        protected EdgeHinge edgeHinge;

        internal EdgeHingeData(EdgeHinge edgeHinge, LevelsData levelsData, TargetVersion targetVersion) : base(edgeHinge.ObjectForUniqueId, levelsData, targetVersion) {
            curvePoints = new List<Point>() { edgeHinge.StartPoint, edgeHinge.EndPoint };
            // Id is overwritten with Name. A hinge whose object ID is 42 therefore exports as
            // "EdgeHinge42" in both fields, instead of the base's "42".
            Name = "EdgeHinge" + edgeHinge.ObjectForUniqueId.ID.ID;
            Id = Name;
            Category = RevitCategory.OST_EdgeHinges;
            this.edgeHinge = edgeHinge;
        }

        /// <summary>
        /// Same layout as the BrepData axis: count 1, byte 0, point count 2, then the two points.
        /// </summary>
        private void WriteCurve(BinaryWriter bw) {
            bw.Write(1);
            bw.Write((byte)0);
            bw.Write(curvePoints.Count);

            foreach (var point in curvePoints) {
                Utils.WritePoint(point, bw);
            }
        }

        /// <summary>
        /// The reader depends on this order: base fields, then the curve, then the hinge data.
        /// </summary>
        internal override void WriteData(BinaryWriter bw) {
            base.WriteData(bw);
            WriteCurve(bw);
            edgeHinge.WriteData(bw);
        }
    }
}
