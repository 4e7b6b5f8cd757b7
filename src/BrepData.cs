/*
 * Turns a Tekla model part into a boundary-representation export record. The constructor captures
 * the part's reference line and, through GetFaces, one curve loop per solid face. WriteData then
 * appends the coordinate system, the faces, the justification and the axis after the base element
 * record, so the faces must be filled before writing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Solid;

namespace TeklaApiDLL {
    class BrepData : ElementData {
        private List<CurveLoop> faces = new List<CurveLoop>();
        private List<Point> curvePoints;
        private JustificationParams justification;
        public BrepData(Part element, WorkPlaneHandler workPlaneHandler, LevelsData levelsData, bool workflowCompatible, MaterialRecognitionData materialRecognitionData) : base(element, workPlaneHandler, levelsData, workflowCompatible, materialRecognitionData) {
            // The justification is built from the enum's default value, not from the part's own
            // settings.
            justification = new JustificationParams(default(AnalysisBar.CardinalPointEnum));
            // GetReferenceLine returns an untyped list, and Cast throws if any entry is not a
            // Point.
            curvePoints = element.GetReferenceLine(false).Cast<Point>().ToList();

            GetFaces();
        }

        /// <summary>
        /// Every loop of a face, outer and inner alike, goes into the same CurveLoop, which is
        /// created with isHole false. A face with one hole therefore yields one loop holding both
        /// curve sets.
        /// </summary>
        private void GetFaces() {
            FaceEnumerator enumerator = solid.GetFaceEnumerator();
            while (enumerator.MoveNext()) {
                CurveLoop contour = new CurveLoop(false);

                LoopEnumerator loops = enumerator.Current.GetLoopEnumerator();
                while (loops.MoveNext()) {
                    List<Point> points = new List<Point>();

                    VertexEnumerator vertices = loops.Current.GetVertexEnumerator();
                    while (vertices.MoveNext()) {
                        points.Add(vertices.Current as Point);
                    }

                    // PointsToCurves gets a fresh copy of the vertex list.
                    contour.AddCurves(Utils.PointsToCurves(new List<Point>(points)));
                }

                faces.Add(contour);
            }
        }

        internal override void WriteData(BinaryWriter bw) {
            base.WriteData(bw);
            WriteCoordSys(bw);
            bw.Write(faces.Count);
            foreach (var face in faces) {
                face.WriteData(bw);
            }
            justification.WriteData(bw);
            WriteAxis(bw);
        }

        private void WriteAxis(BinaryWriter bw) {
            // The count 1 and the byte 0 lead the axis block, then the point count and the points.
            bw.Write(1);
            bw.Write((byte)0);
            bw.Write(curvePoints.Count);

            foreach (var point in curvePoints) {
                Utils.WritePoint(point, bw);
            }
        }
    }
}
