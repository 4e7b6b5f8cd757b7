/*
 * These xUnit tests write binary records with a BinaryWriter using UTF-16, rewind the stream and
 * pass it to the Utils readers, then check the geometry and section polygons that come back.
 * Reader and WritePointM are shared by the tests. The tests cover arc reconstruction, signed
 * angles at the limits of acos, section type names, and section reading with roundings.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Tekla.Structures.Geometry3d;
using Xunit;

namespace TeklaApiDLL.Tests
{
    public class UtilsTests
    {
        private static BinaryReader Reader(MemoryStream ms)
        {
            // The writer leaves the position at the end of the stream, so reading would hit end of
            // stream at once without this rewind.
            ms.Position = 0;
            return new BinaryReader(ms, Encoding.Unicode);
        }

        private static void WritePointM(BinaryWriter bw, double x, double y, double z)
        {
            // Each coordinate is scaled by 1000, so WritePointM(bw, 0, 0, 1) writes the point (0,
            // 0, 1000).
            Utils.WritePoint(new Point(x * 1000, y * 1000, z * 1000), bw);
        }

        /// <summary>An arc record (vertex ids, centre, normal, sweep, third point) gives the arc
        /// through both ends on the side the sweep angle tells; a half circle turns about the
        /// normal.</summary>
        [Theory]
        [InlineData(System.Math.PI / 2, 1, 2)]
        [InlineData(3 * System.Math.PI / 2, -1, 2)]
        [InlineData(System.Math.PI, 1, 4)]
        public void ReadCurveBuildsTheArcOnTheSideOfItsSweep(double sweep, int side, int end)
        {
            // The record ids index this list: id 1 is the start (1000,0,0), id 2 is a quarter turn
            // on, id 3 is the origin used as the centre, and id 4 is the opposite end for a half
            // circle.
            var vertices = new List<Point> { new Point(), new Point(1000, 0, 0), new Point(0, 1000, 0), new Point(0, 0, 0), new Point(-1000, 0, 0) };
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms, Encoding.Unicode);
            bw.Write(1); bw.Write(end); bw.Write((byte)LineTypeImport.Arc);
            bw.Write(3);
            WritePointM(bw, 0, 0, 1);
            bw.Write(sweep);
            bw.Write(0); WritePointM(bw, 0, 0, 0);
            bw.Write(0d); bw.Write(0d); bw.Write(0d);
            // A line record follows the arc, so the second read only succeeds if the arc read
            // consumed exactly its own bytes.
            bw.Write(1); bw.Write(2); bw.Write((byte)LineTypeImport.Line);

            var br = Reader(ms);
            var arc = Assert.IsType<Arc>(Utils.ReadCurve(br, vertices));
            Assert.True(Utils.CloseEnough(arc.StartPoint, vertices[1]));
            Assert.True(Utils.CloseEnough(arc.EndPoint, vertices[end]));
            Assert.Equal(1000, arc.Radius, 3);
            // A sweep of π/2 from (1000,0,0) to (0,1000,0) turns counter-clockwise about +Z, which
            // gives a positive Z normal; 3π/2 reaches the same end the long way, so the normal
            // flips to -Z; a sweep of π is ambiguous and follows the written normal.
            Assert.Equal(side, System.Math.Sign(arc.Normal.Z));
            Assert.True(Utils.CloseEnough(arc.CenterPoint, new Point(0, 0, 0)));
            var line = Assert.IsType<LineSegment>(Utils.ReadCurve(br, vertices));
            Assert.True(Utils.CloseEnough(line.EndPoint, vertices[2]));
        }

        /// <summary>Parallel and antiparallel vectors make 0 and 180 degrees, also where the dot
        /// product of their unit vectors rounds past one.</summary>
        [Fact]
        public void SignedAngleOfParallelVectorsIsAnAngle()
        {
            var v = new Vector(0.1, 0.1, 3);
            // The dot product v·v divided by |v|² can round slightly above 1, where an unclamped
            // acos would return NaN.
            Assert.Equal(0, Utils.SignedAngleBetweenVectors(v, v, new Vector(1, 0, 0)), 6);
            // Abs is used because the sign of 180 depends on the reference vector.
            Assert.Equal(180, System.Math.Abs(Utils.SignedAngleBetweenVectors(v, -1 * v, new Vector(1, 0, 0))), 6);
        }

        /// <summary>The section table lists its types by name.</summary>
        [Fact]
        public void AxisSectionsListTheirTypeNames()
        {
            var types = new List<string>();
            // GetTypes fills the list through ref and reports success with its return value.
            Assert.True(new AxisSections().GetTypes(ref types));
            Assert.Equal("I", types[0]);
            Assert.DoesNotContain("", types);
        }

        /// <summary>A section is read as its polygons (in the layout CurveLoop writes on export)
        /// and then the roundings of each polygon, converted to millimetres.</summary>
        [Fact]
        public void ReadSectionReadsPolygonsAndTheirRoundings()
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms, Encoding.Unicode);
            bw.Write(2);
            var outer = new CurveLoop(false);
            outer.AddCurves(Utils.PointsToCurves(new List<Point> { new Point(0, 0, 0), new Point(6000, 0, 0), new Point(6000, 4000, 0), new Point(0, 4000, 0) }));
            outer.WriteData(bw);
            var hole = new CurveLoop(true);
            // The hole is a half circle about (2000,2000) from (2500,2000) to (1500,2000), closed
            // by a line back to its start.
            hole.AddCurves(new List<ICurve> { new Arc(new Point(2000, 2000, 0), new Point(2500, 2000, 0), new Vector(0, 0, 1), System.Math.PI), new LineSegment(new Point(1500, 2000, 0), new Point(2500, 2000, 0)) });
            hole.WriteData(bw);
            bw.Write(1);
            // This rounding block holds four values for the first polygon; 0.25 must come back as
            // 250.
            bw.Write(4); bw.Write(0d); bw.Write(0.25); bw.Write(0d); bw.Write(0d);

            CustomPolygon[] polygons = Utils.ReadSection(Reader(ms));

            Assert.Equal(2, polygons.Length);
            Assert.False(polygons[0].IsHole);
            Assert.True(polygons[1].IsHole);
            Assert.Equal(new[] { 0d, 250d, 0d, 0d }, polygons[0].Roundings);
            Assert.Empty(polygons[1].Roundings);
            Assert.Equal(4, polygons[0].Edges.Count);
            // Edge coordinates come out divided by 1000, so 6000 becomes 6, while roundings are
            // multiplied by 1000.
            Assert.Equal(6, polygons[0].Edges[1].X1, 6);
            Assert.Equal(4, polygons[0].Edges[1].Y2, 6);
            Assert.Equal(EdgeType.etCircleArc, polygons[1].Edges[0].Info.EdgeType);
            // The arc edge keeps its centre, 2000 scaled to 2, and its start, 2500 scaled to 2.5.
            Assert.Equal(2, polygons[1].Edges[0].Info.CPX, 6);
            Assert.Equal(2.5, polygons[1].Edges[0].X1, 6);
            Assert.Equal(EdgeType.etLine, polygons[1].Edges[1].Info.EdgeType);
        }
    }
}
