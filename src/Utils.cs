/*
 * Static helpers for moving structural model data through a binary stream and between coordinate
 * conventions. The readers and writers keep a fixed field order and scale points by 1000 between
 * model and stream units. They rebuild lines and arcs from vertex indices or inline points, so
 * each call must start exactly where its record starts. Orientation code passes 3x3 matrices,
 * whose rows are the X, Y and Z axes, between the frame, rotate, mirror, rotation and transform
 * helpers. The rest maps type enums, rewrites section names, queries the Tekla catalogs and
 * compares values within a tolerance.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using System.IO;
using Tekla.Structures.Analysis;
using Tekla.Structures.Model;
using System.Text.RegularExpressions;

namespace TeklaApiDLL
{
    /// <summary>
    /// Static, so its helpers need no instance; the CloseEnough overloads and DeepClone are
    /// extension methods, and the compiled regex is its only field.
    /// </summary>
    internal static class Utils
    {
        internal static void ShowErrorMessage(string message, string title = "Error")
        {
            // Shows a modal box with one OK button and the error icon; the call returns only after
            // the user closes it.
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #region BinaryIO
        /// <summary>
        /// Writes a length-prefixed string: an Int32 character count, then each char through the
        /// writer's encoding. Null is written as an empty string, so ReadStr returns an empty
        /// string for it, never null. For example, "AB" writes the count 2 and then its two
        /// characters.
        /// </summary>
        internal static void WriteStr(string pString, BinaryWriter bw)
        {
            string temp = pString ?? "";
            int l = temp.Length;
            bw.Write(l);
            for (var n = 0; n < l; n++)
            {
                bw.Write(temp[n]);

            }
        }

        internal static string ReadStr(BinaryReader br)
        {
            // The prefix counts characters, not bytes, so ReadChars reads back exactly the chars
            // WriteStr wrote, provided reader and writer use the same encoding.
            int l = br.ReadInt32();
            return new string(br.ReadChars(l));
        }

        /// <summary>
        /// Writes the components unscaled, unlike WritePoint, because a direction has no length
        /// unit and dividing it by 1000 would only shrink it.
        /// </summary>
        internal static void WriteUnitVector(Point point, BinaryWriter bw)
        {
            bw.Write(point.X);
            bw.Write(point.Y);
            bw.Write(point.Z);
        }

        internal static void WritePoint(Point point, BinaryWriter bw)
        {
            // Divides by 1000 on the way out, the counterpart of ReadPoint's multiplication: a
            // model coordinate of 2500 is stored as 2.5.
            bw.Write(point.X / 1000);
            bw.Write(point.Y / 1000);
            bw.Write(point.Z / 1000);
        }

        internal static Point ReadPoint(BinaryReader br)
        {
            double x = br.ReadDouble();
            double y = br.ReadDouble();
            double z = br.ReadDouble();
            // Scales back by 1000, so a stored 0.75 becomes 750. The curve readers also read
            // normals through here and then call GetNormal, which removes the scale again.
            return new Point(x * 1000, y * 1000, z * 1000);
        }

        internal static void WriteIntPoint(Point point, BinaryWriter bw)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour: 1499 becomes 1, 2500 becomes 2 and 3500 becomes 4, so anything finer than
            // one stream unit is lost.
            bw.Write(Convert.ToInt32(point.X / 1000));
            bw.Write(Convert.ToInt32(point.Y / 1000));
            bw.Write(Convert.ToInt32(point.Z / 1000));
        }

        internal static void WriteCurves(List<ICurve> curves, BinaryWriter bw)
        {
            // Layout is an Int32 count followed by one record per curve, in list order.
            bw.Write(curves.Count);

            foreach (ICurve curve in curves)
            {
                WriteCurve(curve, bw);
            }
        }

        /// <summary>
        /// Each record opens with a type byte and the curve object's hash code as an Int32, then
        /// points in stream units. A line carries start and end. An arc carries center, start and
        /// end, followed by its unscaled normal and its radius.
        /// </summary>
        private static void WriteCurve(ICurve curve, BinaryWriter bw)
        {
            if (curve is LineSegment)
            {
                bw.Write((byte)LineTypeImport.Line);
                bw.Write(curve.GetHashCode());
                WritePoint(curve.StartPoint, bw);
                WritePoint(curve.EndPoint, bw);
            }
            else if (curve is Arc arc)
            {
                bw.Write((byte)LineTypeImport.Arc);
                bw.Write(curve.GetHashCode());
                WritePoint(arc.CenterPoint, bw);
                WritePoint(arc.StartPoint, bw);
                WritePoint(arc.EndPoint, bw);

                WriteUnitVector(arc.Normal, bw);
                // The radius gets the same 1000 divisor as the points, so a radius of 150 is
                // stored as 0.15 and stays consistent with the written coordinates.
                double radiusInM = arc.Radius / 1000;
                bw.Write(radiusInM);
            }
        }
        #endregion

        internal static string FormatRegionProfileString(string profileString)
        {
            // Replaces every comma with a dot and changes nothing else, so "10,5" becomes "10.5".
            return profileString.Replace(',', '.');
        }

        #region Polygon
        internal static List<ICurve> PointsToCurves(List<Point> points)
        {
            // Closes the polygon by appending the first point to the caller's own list, which
            // grows by one, then joins neighbours: A, B, C gives AB, BC and CA. An empty list
            // throws at points[0]. A single point gives one segment whose two ends are that same
            // point.
            points.Add(points[0]);
            List<ICurve> curves = new();

            for (int i = 0; i < points.Count - 1; i++)
            {
                curves.Add(new LineSegment(points[i], points[i + 1]));
            }
            return curves;
        }

        /// <summary>
        /// Collects each curve's start and end in first-seen order and skips points already
        /// present, using the Point type's equality. The closed chain AB, BC, CA therefore gives A,
        /// B, C, reversing PointsToCurves. Only end points are kept, never arc centers, and each
        /// Contains call scans the whole list.
        /// </summary>
        internal static List<Point> CurvesToPoints(List<ICurve> curves)
        {
            List<Point> points = new();

            foreach (var c in curves)
            {
                if (!points.Contains(c.StartPoint))
                {
                    points.Add(c.StartPoint);
                }
                if (!points.Contains(c.EndPoint))
                {
                    points.Add(c.EndPoint);
                }
            }
            return points;
        }


        #endregion

        /// <summary>
        /// Reads the polygon count and lets each CustomPolygon read its own data. Next come the
        /// rounding groups: group j holds a count and then radii in stream units, each multiplied
        /// by 1000 and appended to polygon j's Roundings. A stored 0.015 becomes 15. Groups are
        /// matched to polygons by index, so the stream must hold no more groups than polygons.
        /// </summary>
        internal static CustomPolygon[] ReadSection(BinaryReader br)
        {
            int polNum = br.ReadInt32();
            CustomPolygon[] polygons = new CustomPolygon[polNum];
            for (int j = 0; j < polNum; j++)
            {
                polygons[j] = new CustomPolygon();
                polygons[j].ReadData(br);
            }

            int rounds = br.ReadInt32();

            for (int j = 0; j < rounds; j++)
            {
                int rdpts = br.ReadInt32();

                for (int i = 0; i < rdpts; i++)
                {
                    double radiusInM = br.ReadDouble();
                    polygons[j].Roundings.Add(ConvertMToMm(radiusInM));
                }
            }
            return polygons;
        }

        /// <summary>
        /// Creates the tapered profile name from the names of the start and end profiles.
        /// </summary>
        internal static string CreateTaperedProfileName(ProfileImport startProfile, ProfileImport endProfile)
        {
            // Joins the two names with one underscore and changes nothing else: "HEA200" and
            // "HEA300" give "HEA200_HEA300".
            return startProfile.Name + "_" + endProfile.Name;
        }

        /// <summary>
        /// Reads one curve whose ends are Int32 indices into vertices, followed by a type byte and
        /// fields that depend on the type. Every branch reads all the fields its type carries, even
        /// ones it does not use, so the next record starts at the right byte. An unknown type byte
        /// reads nothing further and returns a fixed segment from the origin to (0,0,1).
        /// </summary>
        internal static ICurve ReadCurve(BinaryReader br, List<Point> vertices)
        {
            int startVertexId = br.ReadInt32();
            int endVertexId = br.ReadInt32();

            Point startPoint = vertices[startVertexId];
            Point endPoint = vertices[endVertexId];

            LineTypeImport type = (LineTypeImport)br.ReadByte();
            if (type == LineTypeImport.Line)
            {
                return new LineSegment(startPoint, endPoint);
            }
            else if (type == LineTypeImport.Arc || type == LineTypeImport.Ellipse)
            {
                // An index of 0 means the point is stored inline in stream units rather than
                // looked up, so vertex 0 itself can never be referenced here. Any other index
                // reads from the vertices table.
                int v = br.ReadInt32();
                Point center = v == 0 ? ReadPoint(br) : vertices[v];

                // The normal is stored like a point and so picks up ReadPoint's factor of 1000;
                // GetNormal brings it back to unit length.
                Vector normal = new Vector(ReadPoint(br)).GetNormal();

                // phi is compared with Math.PI below, so it is an angle in radians; only whether
                // it exceeds pi matters.
                double phi = br.ReadDouble();

                v = br.ReadInt32();
                Point p3 = v == 0 ? ReadPoint(br) : vertices[v];

                // These three doubles belong to the record and are read only to move past them.
                br.ReadDouble();
                br.ReadDouble();
                br.ReadDouble();

                // The radius is derived from the geometry, as the distance from start to center,
                // not read from the stream.
                double radius = Distance.PointToPoint(startPoint, center);

                // If -> Circle
                Point circleCheck = startPoint - endPoint;
                // A start and end within 0.01 of each other on every axis count as a closed loop,
                // which becomes a full 2π arc from the start point about the read normal.
                if (Math.Abs(circleCheck.X) < 0.01
                    && Math.Abs(circleCheck.Y) < 0.01
                    && Math.Abs(circleCheck.Z) < 0.01)
                {
                    Vector uv = new Vector(startPoint - center).GetNormal();
                    normal.Cross(uv);
                    return new Arc(center, startPoint, normal, 2 * Math.PI);
                }

                Point rTest = startPoint - center;
                Point nTest = endPoint - center;

                // dist picks the side of the chord. With the center at the origin, start
                // (1000,0,0) and end (0,1000,0), a phi of pi/2 gives +1000 and a test point near
                // (707,707,0) on the short arc. A phi of 3pi/2 gives -1000 and (-707,-707,0), the
                // long way round.
                double dist = (phi <= Math.PI) ? radius : -radius;

                // Aims the third point at the arc's midpoint: the chord bisector scaled by the
                // radius, flipped to the opposite side when the sweep angle phi exceeds pi. The
                // three-point Arc constructor then reproduces the original sweep. A half circle has
                // no bisector; its midpoint is a quarter turn from the start about the normal.
                Vector bisector = new Vector(rTest + nTest);
                // Half-circle example: start (1000,0,0) and end (-1000,0,0) sum to zero. With
                // normal (0,0,1), the bisector becomes that normal crossed with (1000,0,0), which
                // is (0,1000,0), and the test point is (0,1000,0). dist returns to plus radius
                // because the cross product already fixes the side.
                if (bisector.GetLength() < 0.01)
                {
                    bisector = normal.Cross(new Vector(rTest));
                    dist = radius;
                }
                Point testPoint = (Point)(bisector.GetNormal() * dist) + center;

                ICurve curve;
                try
                {
                    curve = new Arc(startPoint, endPoint, testPoint);
                }
                catch (Exception)
                {
                    // Points that give no arc are joined by a straight segment between the real
                    // ends, so the reader keeps its stream position and the caller gets a curve.
                    curve = new LineSegment(startPoint, endPoint);
                }

                return curve;
            }
            else if (type == LineTypeImport.Bezier)
            {
                // Both control points are read, by index or inline as for arcs, only to advance
                // the stream. The curve itself comes back as the straight chord between its ends.
                int v = br.ReadInt32();
                _ = v == 0 ? ReadPoint(br) : vertices[v];
                v = br.ReadInt32();
                _ = v == 0 ? ReadPoint(br) : vertices[v];

                return new LineSegment(startPoint, endPoint);
            }
            else
            {
                return new LineSegment(new Point(0, 0, 0), new Point(0, 0, 1));
            }
        }

        /// <summary>
        /// Reads a standalone curve whose points are all inline in stream units. Unlike ReadCurve,
        /// it uses no vertex table and has no third point or trailing doubles. Lines, arcs and
        /// ellipses use the same closed-loop test and chord-side construction as ReadCurve. Bezier
        /// records are read through their two control points and then throw ArgumentException, and
        /// so do unknown types.
        /// </summary>
        internal static ICurve ReadGuideline(BinaryReader br)
        {
            Point startPoint = ReadPoint(br);
            Point endPoint = ReadPoint(br);

            LineTypeImport type = (LineTypeImport)br.ReadByte();
            if (type == LineTypeImport.Line)
            {
                return new LineSegment(startPoint, endPoint);
            }
            else if (type == LineTypeImport.Arc || type == LineTypeImport.Ellipse)
            {
                Point center = ReadPoint(br);

                Vector normal = new Vector(ReadPoint(br)).GetNormal();

                double phi = br.ReadDouble();

                double radius = Distance.PointToPoint(startPoint, center);

                Point circleCheck = startPoint - endPoint;
                if (Math.Abs(circleCheck.X) < 0.01 && Math.Abs(circleCheck.Y) < 0.01 && Math.Abs(circleCheck.Z) < 0.01)
                {
                    Vector uv = new Vector(startPoint - center).GetNormal();
                    normal.Cross(uv);
                    return new Arc(center, startPoint, normal, 2 * Math.PI);
                }

                Point rTest = startPoint - center;
                Point nTest = endPoint - center;

                // Same side choice as in ReadCurve: a phi above pi sends the test point to the far
                // side of the chord.
                double dist = (phi <= Math.PI) ? radius : -radius;

                Point testPoint
                    = (Point)(new Vector(rTest + nTest).GetNormal()
                    * dist) + center;

                ICurve curve;

                try
                {
                    curve = new Arc(startPoint, endPoint, testPoint);
                }
                catch (Exception)
                {
                    // If the three points give no arc, a fixed arc through (1,0,0), (0,1,0) and
                    // (0,0,1) is returned. By this point the record has already been read to its
                    // end.
                    curve = new Arc(new Point(1, 0, 0), new Point(0, 1, 0), new Point(0, 0, 1));
                }
                
                return curve;
            }
            else if (type == LineTypeImport.Bezier)
            {
                // The control points are read before the throw, so a caller that catches the
                // exception finds the stream at the next record.
                _ = ReadPoint(br);
                _ = ReadPoint(br);
                throw new ArgumentException();
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Reads a 3x3 matrix as a 2D double array.
        /// </summary>
        internal static double[,] ReadMatrix(BinaryReader br)
        {
            // Fills the matrix row by row: the first three doubles form row 0 and the last three
            // form row 2. The other helpers here treat each row as one axis, X, Y and Z in turn.
            // Values are not rescaled.
            var matrix = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    matrix[i, j] = br.ReadDouble();
                }
            }

            return matrix;
        }


        internal static Point CalculateCenterPoint(Point min, Point max)
        {
            // Takes the midpoint of each axis range: min (0,0,0) and max (100,200,300) give
            // (50,100,150). Swapping min and max gives the same point.
            double x = min.X + (max.X - min.X) / 2;
            double y = min.Y + (max.Y - min.Y) / 2;
            double z = min.Z + (max.Z - min.Z) / 2;
            return new Point(x, y, z);
        }

        /// <summary>
        /// Converts an AnalysisPart to a RevitCategory or a ModelPart to a RevitCategory depending on the type of the element which the given analytic part or model part belongs to.
        /// </summary>
        internal static RevitCategory ConvertPartToRevitCategory(AnalysisPart analysisPart, Part part)
        {
            // Bar results are checked before area results, so a part with both is treated as a
            // bar. Bars map columns and footings by beam type, and everything else, non-beams
            // included, to framing. Areas map any Beam to walls and every other part to floors; a
            // part with neither falls back to framing. A null part is not a Beam, so it gets
            // framing or floors.
            if (analysisPart.AnalysisBars.Count > 0)
            {
                if (part is Beam beam)
                {
                    if (beam.Type == Beam.BeamTypeEnum.COLUMN)
                    {
                        return RevitCategory.OST_StructuralColumns;
                    }
                    else if (beam.Type == Beam.BeamTypeEnum.PAD_FOOTING || beam.Type == Beam.BeamTypeEnum.STRIP_FOOTING)
                    {
                        return RevitCategory.OST_StructuralFoundation;
                    }
                }
                return RevitCategory.OST_StructuralFraming;

            }
            else if (analysisPart.AnalysisAreas.Count > 0)
            {
                if (part is Beam)
                {
                    return RevitCategory.OST_Walls;
                }
                else
                {
                    return RevitCategory.OST_Floors;
                }
            }
            return RevitCategory.OST_StructuralFraming;
        }

        internal static RevitCategory ConvertModelPartToRevitCategory(Part element)
        {
            // Beams are classified by their type. Contour plates become floors, and Brep or any
            // other part becomes framing.
            if (element is Beam beam)
            {
                return ConvertBeamToRevitCategory(beam);
            }
            else if (element is ContourPlate)
            {
                return RevitCategory.OST_Floors;
            }
            else if (element is Brep)
            {
                return RevitCategory.OST_StructuralFraming;
            }
            else
            {
                return RevitCategory.OST_StructuralFraming;
            }
        }

        private static RevitCategory ConvertBeamToRevitCategory(Beam beam)
        {
            // Pad and strip footings share the foundation category; any beam type without its own
            // case falls to framing.
            switch (beam.Type)
            {
                case Beam.BeamTypeEnum.BEAM:
                {
                    return RevitCategory.OST_StructuralFraming;
                }
                case Beam.BeamTypeEnum.PANEL:
                {
                    return RevitCategory.OST_Walls;
                }
                case Beam.BeamTypeEnum.COLUMN:
                {
                    return RevitCategory.OST_StructuralColumns;
                }
                case Beam.BeamTypeEnum.PAD_FOOTING:
                case Beam.BeamTypeEnum.STRIP_FOOTING:
                {
                    return RevitCategory.OST_StructuralFoundation;
                }
                default:
                {
                    return RevitCategory.OST_StructuralFraming;
                }
            }
        }

        internal static CoordinateSystem FixAxisCoordSysForExport(CoordinateSystem coordSys)
        {
            // Z is rebuilt from the normalized X and Y. X is then negated and Y recomputed as Z
            // cross the new X, which for perpendicular inputs is the old Y negated. The result is
            // the frame turned 180 degrees about its Z axis with the origin kept: X (1,0,0) and Y
            // (0,1,0) become (-1,0,0) and (0,-1,0). A Y that is not perpendicular to X is squared
            // up by the cross products.
            Vector axisX = coordSys.AxisX.GetNormal();
            Vector axisY = coordSys.AxisY.GetNormal();
            Vector axisZ = axisX.Cross(axisY).GetNormal();

            Vector newAxisX = new Vector(-axisX.X, -axisX.Y, -axisX.Z);
            Vector newAxisY = new Vector(axisZ).Cross(newAxisX).GetNormal();

            return new CoordinateSystem(coordSys.Origin, newAxisX, newAxisY);
        }

        /// <summary>
        /// Creates a TeklaStructures CoordinateSystem, which is compatible to the AxisVM coordinate system, depending on parameters in the parameter list and then rotates it according to the shape type.
        /// </summary>
        /// <returns>TeklaStructures CoordinateSystem.</returns>
        internal static CoordinateSystem CoordSysFromTeklaToAxis(Point startPoint, Point endPoint, Vector upDirection, StructuralSectionShape sectionShape)
        {
            // X runs from start to end, Z is X cross up and Y is Z cross X, which is the part of
            // up perpendicular to the member. For example, start (0,0,0), end (1000,0,0) and up
            // (0,0,1) give X (1,0,0), Z (0,-1,0) and Y (0,0,1). An up direction parallel to the
            // member makes X cross up zero and leaves no frame.
            Vector xAxisX = new Vector(endPoint - startPoint).GetNormal();
            Vector xAxisZ = xAxisX.Cross(upDirection).GetNormal();

            Vector xAxisY = xAxisZ.Cross(xAxisX).GetNormal();

            // Rows are the X, Y and Z axes, the layout the rotate helpers and LocToGlob expect.
            double[,] axisTrMatrix = { { xAxisX.X, xAxisX.Y, xAxisX.Z } , { xAxisY.X, xAxisY.Y, xAxisY.Z }, { xAxisZ.X, xAxisZ.Y, xAxisZ.Z } };

            // The L and Z shapes, and the I, rectangular and box shapes in the third group, turn a
            // quarter counterclockwise. The C shapes turn clockwise, and every other shape keeps
            // the frame unchanged.
            switch (sectionShape)
            {
                case StructuralSectionShape.LAngle:
                case StructuralSectionShape.ZProfile:
                case StructuralSectionShape.ZProfileWithLips:
                {
                    axisTrMatrix = RotateTrMatrixCounterClockwise(axisTrMatrix);
                    break;
                }
                case StructuralSectionShape.CParallelFlange:
                case StructuralSectionShape.CProfileWithLips:
                {
                    axisTrMatrix = RotateTrMatrixClockwise(axisTrMatrix);
                    break;
                }
                case StructuralSectionShape.IParallelFlange:
                case StructuralSectionShape.ISplitParallelFlange:
                case StructuralSectionShape.IUnsymmetrical:
                case StructuralSectionShape.RectangularBar:
                case StructuralSectionShape.RectangleHSS:
                case StructuralSectionShape.WeldedBoxes:
				case StructuralSectionShape.HSQ:
				case StructuralSectionShape.HSQA:
                {
                    axisTrMatrix = RotateTrMatrixCounterClockwise(axisTrMatrix);
                    break;
                }
                default:
                {
                    break;
                }
            }
            
            // Only orientation is returned: the origin is the global origin, and row 2 is not
            // passed because the CoordinateSystem takes only an X and a Y axis.
            return new CoordinateSystem(new Point(0, 0, 0), new Vector(axisTrMatrix[0, 0], axisTrMatrix[0, 1], axisTrMatrix[0, 2]), new Vector(axisTrMatrix[1, 0], axisTrMatrix[1, 1], axisTrMatrix[1, 2]));
        }

        /// <summary>
        /// Rotates the transformation matrix that represents a coordinate system clockwise around the longitudinal axis by 90 degrees.
        /// </summary>
        /// <returns>Rotated transformation matrix.</returns>
        internal static double[,] RotateTrMatrixClockwise(double[,] trMatrix)
        {
            // Keeps row 0, moves Z into Y and moves negated Y into Z. Rows X (1,0,0), Y (0,0,1)
            // and Z (0,-1,0) give Y (0,-1,0) and Z (0,0,-1), still right-handed. Applying this and
            // then RotateTrMatrixCounterClockwise returns the input.
            return new double[3, 3] { { trMatrix[0, 0], trMatrix[0, 1], trMatrix[0, 2] },
                { trMatrix[2,0], trMatrix[2,1], trMatrix[2,2] },
                { -trMatrix[1,0], -trMatrix[1,1], -trMatrix[1,2] }};
        }

        /// <summary>
        /// Rotates the transformation matrix that represents a coordinate system counterclockwise around the longitudinal axis by 90 degrees.
        /// </summary>
        /// <returns>Rotated transformation matrix.</returns>
        internal static double[,] RotateTrMatrixCounterClockwise(double[,] trMatrix)
        {
            // Moves negated Z into Y and Y into Z. The same example rows give Y (0,1,0) and Z
            // (0,0,1). A new array is built and the input is left unchanged.
            return new double[3, 3] { { trMatrix[0, 0], trMatrix[0, 1], trMatrix[0, 2] },
                { -trMatrix[2,0], -trMatrix[2,1], -trMatrix[2,2] },
                { trMatrix[1,0], trMatrix[1,1], trMatrix[1,2] }};
        }

        /// <summary>
        /// Mirrors a transformation matrix that represents a coordinate system around the vertical or horizontal (depends on the isColumn parameter) axis of the *Tekla* coordinate system, while the longitudinal axis (x direction from the StartPoint to the EndPoint) of the *Tekla* coordinate system stays unchanged.
        /// </summary>
        /// <returns>Mirrored transformation matrix.</returns>
        internal static double[,] MirrorTrMatrix(double[,] trMatrix, bool isColumn)
        {
            // Reflects row 2 through a plane at the origin spanned by row 0 and global X for
            // columns, or global Z otherwise. It then negates row 0 and rebuilds Y as new Z cross
            // new X. p runs from Z's tip to its projection, so orig plus 2p is Z's mirror image.
            // For a beam with X (1,0,0) and Z (0,-1,0), the plane is y = 0, giving Z (0,1,0), X
            // (-1,0,0) and Y (0,0,1). Row 0 must not be parallel to the chosen global axis, or
            // they span no plane.
            double[,] tempTrMatrix = new double[3, 3];
            GeometricPlane mirrorPlane;

            if (isColumn)
            {
                mirrorPlane = new GeometricPlane(new Point(0, 0, 0), new Vector(trMatrix[0, 0], trMatrix[0, 1], trMatrix[0, 2]), new Vector(1, 0, 0));
            }
            else
            {
                mirrorPlane = new GeometricPlane(new Point(0, 0, 0), new Vector(trMatrix[0, 0], trMatrix[0, 1], trMatrix[0, 2]), new Vector(0, 0, 1));
            }

            Point orig = new(trMatrix[2, 0], trMatrix[2, 1], trMatrix[2, 2]);
            Point p = Projection.PointToPlane(orig, mirrorPlane) - orig;

            Vector newAxisZ = new Vector(orig + new Point(2 * p.X, 2 * p.Y, 2 * p.Z)).GetNormal();

            tempTrMatrix[0, 0] = -trMatrix[0, 0];
            tempTrMatrix[0, 1] = -trMatrix[0, 1];
            tempTrMatrix[0, 2] = -trMatrix[0, 2];

            tempTrMatrix[2, 0] = newAxisZ.X;
            tempTrMatrix[2, 1] = newAxisZ.Y;
            tempTrMatrix[2, 2] = newAxisZ.Z;

            Vector newAxisY = newAxisZ.Cross(new Vector(tempTrMatrix[0, 0], tempTrMatrix[0, 1], tempTrMatrix[0, 2])).GetNormal();

            tempTrMatrix[1, 0] = newAxisY.X;
            tempTrMatrix[1, 1] = newAxisY.Y;
            tempTrMatrix[1, 2] = newAxisY.Z; 
            
            return tempTrMatrix;
        }

        //Turns a transformation matrix that represents a coordinate system inside AxisVM into the rotation offset, in degrees, of the TeklaStructures member.
        internal static double RotationFromAxisToTekla(CoordinateSystem teklaCs, double[,] axisTrMatrix, ProfileItem.ProfileItemTypeEnum profileItemType, bool isIncorrectColumn, double extraRotation)
        {
            // Measures, in degrees about the Tekla member axis, how far the Tekla frame's Z (X
            // cross Y) must turn to reach row 2 of the matrix. For example, 30 degrees becomes 120
            // for PROFILE_I, -120 for PROFILE_L and -120 for an incorrect-column PROFILE_I, each
            // before extraRotation is added.
            Vector axisZ = new Vector(axisTrMatrix[2, 0], axisTrMatrix[2, 1], axisTrMatrix[2, 2]);
            Vector teklaAxisZ = teklaCs.AxisX.Cross(teklaCs.AxisY);

            Vector teklaAxisX = teklaCs.AxisX.GetNormal();

            double angle = SignedAngleBetweenVectors(teklaAxisZ, axisZ, teklaAxisX);
            // The or patterns bind inside the is test, so || joins the whole profile-type test
            // with isIncorrectColumn.
            if (profileItemType is ProfileItem.ProfileItemTypeEnum.PROFILE_Z 
                or ProfileItem.ProfileItemTypeEnum.PROFILE_CW 
                or ProfileItem.ProfileItemTypeEnum.PROFILE_L 
                || isIncorrectColumn)
            {
                angle = -angle;
            }
            // I, T, PL, P and HK profiles gain a quarter turn, or lose one as incorrect columns;
            // every other type loses a quarter turn.
            switch (profileItemType)
            {
                case ProfileItem.ProfileItemTypeEnum.PROFILE_I:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_T:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_PL:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_P:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_HK:
                    if (isIncorrectColumn) { angle -= 90; } else { angle += 90; }
                    break;
                default:
                    angle -= 90;
                    break;
            }

            return angle + extraRotation;
        }

        internal static AnalysisConnectivity.ConnectivityEnum CsukloTipToConnectivityEnum(CsukloTip csukloTip)
        {
            // Three values map one to one, and any other value falls back to FIXED, the same
            // result as Fix.
            switch (csukloTip)
            {
                case CsukloTip.Fix:
                {
                    return AnalysisConnectivity.ConnectivityEnum.FIXED;
                }
                case CsukloTip.Szabad:
                {
                    return AnalysisConnectivity.ConnectivityEnum.FREE;
                }
                case CsukloTip.Felmerev:
                {
                    return AnalysisConnectivity.ConnectivityEnum.RIGID;
                }
                default:
                {
                    return AnalysisConnectivity.ConnectivityEnum.FIXED;
                }
            }
        }

        internal static Point ConvertTokN(Point vector)
        {
            // Divides each component by 1000 into a new point: (2500, 0, -500) gives (2.5, 0,
            // -0.5).
            return new Point(vector.X / 1000.0, vector.Y / 1000.0, vector.Z / 1000.0);
        }

        internal static Point ConvertMPointToMmPoint(Point point)
        {
            return new Point(ConvertMToMm(point.X), ConvertMToMm(point.Y), ConvertMToMm(point.Z));
        }

        internal static double ConvertMToMm(double valueInM)
        {
            // Multiplies by 1000, so 0.25 becomes 250; this undoes the division in WritePoint.
            return valueInM * 1000;
        }

        /// <summary>
        /// Checks if all the attributes of a specified MaterialItem are default or not.
        /// </summary>
        internal static bool IsMaterialEmpty(MaterialItem material)
        {
            // Returns true only when every checked field is at its default: the type enum at its
            // default value, each double within 0.01 of zero and DesignCode exactly zero. One
            // field away from its default, such as a density of 5, makes it false.
            return material.Type == default(MaterialItem.MaterialItemTypeEnum)
                && CloseEnough(material.PlateDensity, 0)
                && CloseEnough(material.ProfileDensity, 0)
                && CloseEnough(material.ThermalDilatation, 0)
                && CloseEnough(material.PoissonsRatio, 0)
                && CloseEnough(material.ModulusOfElasticity, 0)
                && material.DesignCode == 0;
        }

        /// <summary>
        /// Checks if all the attributes of a specified ProfileItem are default or not.
        /// </summary>
        internal static bool IsProfileEmpty(ProfileItem profile)
        {
            // Only type and subtype are compared, so a profile whose two enums are at their
            // defaults counts as empty whatever else it holds.
            return profile.ProfileItemType == default(ProfileItem.ProfileItemTypeEnum)
                && profile.ProfileItemSubType == default(ProfileItem.ProfileItemSubTypeEnum);
        }

        /// <summary>
        /// Checks if the given values are close enough to each other by comparing their absolute difference against the given acceptable difference.
        /// </summary>
        internal static bool CloseEnough(this double value1, double value2, double acceptableDifference = 0.01)
        {
            // The bound is inclusive. With the default 0.01, 1.005 and 1.0 are close enough, while
            // 1.02 and 1.0 are not.
            return Math.Abs(value1 - value2) <= acceptableDifference;
        }

        internal static bool CloseEnough(this int value1, double value2, double acceptableDifference = 0.01)
        {
            // The int is widened to double and checked with the same inclusive bound, so 3 and
            // 3.005 match.
            return CloseEnough((double)value1, value2, acceptableDifference);
        }

        /// <summary>
        /// Checks if the x, y and z coordinates of the points are close enough to each other by comparing their absolute difference against the given acceptable difference.
        /// </summary>
        internal static bool CloseEnough(this Point p1, Point p2, double acceptableDifference = 0.01)
        {
            // Each axis is tested separately, so the tolerance is a box, not a sphere: (0,0,0) and
            // (0.01,0.01,0.01) match although they are about 0.017 apart.
            return CloseEnough(p1.X, p2.X, acceptableDifference)
                && CloseEnough(p1.Y, p2.Y, acceptableDifference)
                && CloseEnough(p1.Z, p2.Z, acceptableDifference);
        }

        /// <summary>
        /// Checks if the x, y and z coordinates of each point respectively in the two list are close enough to each other by comparing their absolute difference against the given acceptable difference.
        /// </summary>
        internal static bool CloseEnough(this List<ContourPoint> list1, List<ContourPoint> list2, double acceptableDifference = 0.01)
        {
            // Lists of different lengths are different contours.
            if (list1.Count != list2.Count)
                return false;
            // Points are compared position by position, so the same contour started at another
            // point, or listed in reverse, counts as different. Each pair goes through the Point
            // overload, so only coordinates are compared.
            for (var n = 0; n < list1.Count; n++)
            {
                if (!CloseEnough(list1[n], list2[n], acceptableDifference))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Calculates the signed angle between two vectors in degrees.
        /// </summary>
        /// <returns>Angle in degress.</returns>
        internal static double SignedAngleBetweenVectors(Vector v1, Vector v2, Vector vn)
        {
            // Acos of the dot product of the unit vectors gives 0 to pi. The sign comes from which
            // side of vn the cross product lies on. The dot is clamped to ±1, since floating error
            // can push it past and Acos would return NaN.
            double acos = Math.Acos(Math.Max(-1, Math.Min(1, v1.GetNormal().Dot(v2.GetNormal()))));
            // With v1 (1,0,0), v2 (0,1,0) and vn (0,0,1) the result is 90. With vn (0,0,-1) the
            // cross product points against vn, so the result is -90. Results lie between -180 and
            // 180. Parallel vectors give 0 and opposite vectors give 180, because their zero cross
            // product never turns the sign negative.
            Vector crossProduct = v1.Cross(v2);
            if (vn.Dot(crossProduct) < 0) acos = -acos;
            double deg = acos * 180 / Math.PI;
            return deg;
        }

        /// <summary>
        /// Checks if a profile is a parametric profile or not.
        /// </summary>
        /// <returns>Boolean</returns>
        internal static bool IsParametricProfile(string profileName)
        {
            // Any name the profile library does not find counts as parametric; the name is not
            // checked against a parametric catalog here.
            var lib = new LibraryProfileItem();
            return !lib.Select(profileName);
        }

        internal static ProfileItem GetProfile(string profileString)
        {
            LibraryProfileItem libraryProfileItem = new();
            // The library catalog is tried first. On a miss, a ParametricProfileItem is selected
            // with the same string; on a hit, the library item is returned. Callers can tell which
            // catalog answered from the runtime type of the result.
            if (!libraryProfileItem.Select(profileString))
            {
                var parametricProfileItem = new ParametricProfileItem();
                parametricProfileItem.Select(profileString);
                return parametricProfileItem;
                
            }
            else
            {
                libraryProfileItem.Select(profileString);
                return libraryProfileItem;
            }
        }

        /// <summary>
        /// Wraps a Vector so that its components can be read and written by index 0, 1 and 2, which
        /// lets LocToGlob and GlobToLoc compute their sums in loops. Other indexes read as 0, and
        /// writes to them are ignored.
        /// </summary>
        private class IndexedVector
        {
            public Vector Vector;

            internal IndexedVector()
            {
                // Starts at zero so the matrix sums can accumulate into it.
                Vector = new Vector(0, 0, 0);
            }

            internal IndexedVector(Point v)
            {
                Vector = new Vector(v.X, v.Y, v.Z);
            }

            internal double GetItem(int index)
            {
                switch (index)
                {
                    case 0:
                    {
                        return Vector.X;
                    }
                    case 1:
                    {
                        return Vector.Y;
                    }
                    case 2:
                    {
                        return Vector.Z;
                    }
                    default:
                    {
                        return 0;
                    }
                }
            }

            internal void SetItem(int index, double value)
            {
                switch (index)
                {
                    case 0:
                    {
                        Vector.X = value;
                        break;
                    }
                    case 1:
                    {
                        Vector.Y = value;
                        break;
                    }
                    case 2:
                    {
                        Vector.Z = value;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Transforms a point from the local coordinate system given by the transformation matrix into the global coordinate system.
        /// </summary>
        internal static Point LocToGlob(Point a, double[,] trMatrix)
        {
            // Computes b[i] as the sum over j of a[j] times trMatrix[j, i], that is a.X times row
            // 0 plus a.Y times row 1 plus a.Z times row 2. With rows (0,1,0), (-1,0,0) and
            // (0,0,1), local (2,0,0) becomes global (0,2,0). Only rotation is applied, never
            // translation.
            IndexedVector va = new IndexedVector(a);
            IndexedVector vb = new IndexedVector();

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    vb.SetItem(i, vb.GetItem(i) + va.GetItem(j) * trMatrix[j, i]);
                }
            }

            // vb.Vector is returned as a Point, the type Vector derives from.
            return vb.Vector;
        }

        internal static Point GlobToLoc(Point a, double[,] trMatrix)
        {
            // Computes b[i] as row i dotted with a, the transpose of LocToGlob, which undoes it
            // when the rows are orthonormal. With the same rows, global (0,2,0) gives (2,0,0)
            // back.
            IndexedVector va = new IndexedVector(a);
            IndexedVector vb = new IndexedVector();

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    vb.SetItem(i, vb.GetItem(i) + va.GetItem(j) * trMatrix[i, j]);
                }
            }

            return vb.Vector;
        }

        internal static Importable ConvertModelObjectToImportableType(ModelObject modelObject)
        {
            // Beams are split by type, and footings or any other beam type become Other. A
            // PolyBeam always counts as Beams and a ContourPlate as SlabsAndPlates; anything else
            // is Other.
            if (modelObject is Beam beam)
            {
                switch (beam.Type)
                {
                    case Beam.BeamTypeEnum.BEAM:
                        return Importable.Beams;
                    case Beam.BeamTypeEnum.PANEL:
                        return Importable.Walls;
                    case Beam.BeamTypeEnum.COLUMN:
                        return Importable.Columns;
                    default:
                        return Importable.Other;
                }
            }
            else if (modelObject is PolyBeam)
            {
                return Importable.Beams;
            }
            else if (modelObject is ContourPlate)
            {
                return Importable.SlabsAndPlates;
            }
            else
            {
                return Importable.Other;
            }
        }

        internal static ProfileType StructuralSectionShapeToProfileType(StructuralSectionShape sectionShape)
        {
            // Both Z shapes map to Z. Shapes without a case, HSQ and HSQA among them, leave the
            // switch and return NemDefinialt.
            switch (sectionShape)
            {
                case StructuralSectionShape.IParallelFlange:
                {
                    return ProfileType.I;
                }
                case StructuralSectionShape.CParallelFlange:
                {
                    return ProfileType.U;
                }
                case StructuralSectionShape.LAngle:
                {
                    return ProfileType.L;
                }
                case StructuralSectionShape.RectangularBar:
                {
                    return ProfileType.Teglalap;
                }
                case StructuralSectionShape.RoundBar:
                {
                    return ProfileType.Kor;
                }
                case StructuralSectionShape.RectangleHSS:
                {
                    return ProfileType.Zart;
                }
                case StructuralSectionShape.PipeStandard:
                {
                    return ProfileType.Gyuru;
                }
                case StructuralSectionShape.ISplitParallelFlange:
                {
                    return ProfileType.T;
                }
                case StructuralSectionShape.IUnsymmetrical:
                {
                    return ProfileType.NemSzimmI;
                }
                case StructuralSectionShape.ZProfile:
                case StructuralSectionShape.ZProfileWithLips:
                {
                    return ProfileType.Z;
                }
                case StructuralSectionShape.CProfileWithLips:
                {
                    return ProfileType.C;
                }
                case StructuralSectionShape.WeldedBoxes:
                {
                    return ProfileType.Doboz;
                }
                default:
                {
                    break;
                }
            }

            return ProfileType.NemDefinialt;
        }

        internal static int ProfileTypeToAxisMainType(ProfileType mainType)
        {
            // Returns the integer listed for each type. Types without a case, such as NemSzimmI,
            // Doboz and NemDefinialt, return -1.
            switch (mainType)
            {
                case ProfileType.Egyedi:
                {
                    return 29;
                }
                case ProfileType.I:
                {
                    return 0;
                }
                case ProfileType.U:
                {
                    return 1;
                }
                case ProfileType.L:
                {
                    return 2;
                }
                case ProfileType.Gyuru:
                {
                    return 3;
                }
                case ProfileType.Kor:
                {
                    return 4;
                }
                case ProfileType.Teglalap:
                {
                    return 5;
                }
                case ProfileType.C:
                {
                    return 6;
                }
                case ProfileType.Z:
                {
                    return 7;
                }
                case ProfileType.S:
                {
                    return 8;
                }
                case ProfileType.J:
                {
                    return 9;
                }
                case ProfileType.T:
                {
                    return 10;
                }
                case ProfileType.Zart:
                {
                    return 11;
                }
                case ProfileType.L2:
                {
                    return 12;
                }
                case ProfileType.KiekeltI:
                {
                    return 15;
                }
                case ProfileType.U2_Opened:
                {
                    return 18;
                }
                case ProfileType.U2_Closed:
                {
                    return 19;
                }
                default:
                {
                    break;
                }
            }

            return -1;
        }

        /// <summary>
        /// Built once and shared by every call. \s+ matches a run of one or more whitespace
        /// characters, so each run is replaced as a whole.
        /// </summary>
        private static readonly Regex sWhitespace = new Regex(@"\s+");

        internal static string ReplaceWhitespace(string input, string replacement)
        {
            // "HE  200 A" with an empty replacement gives "HE200A", and with "_" it gives
            // "HE_200_A".
            return sWhitespace.Replace(input, replacement);
        }

        /// <summary>
        /// Name families recognised by prefix in AxisCrossSectionToProfileCategory. Unknown means
        /// no prefix matched.
        /// </summary>
        private enum ProfileCategory
        {
            UB,
            UC,
            HP,
            HD,
            HL,
            IPN,
            IPE,
            IPEA,
            IPEO,
            HE,
            HEA,
            HEAA,
            HEB,
            HEM,
            UAP,
            UPE,
            UPN,
            Unknown
        }

        internal static bool AxisCrossSectionToTeklaProfile(string axisName, out string teklaName, out string alternativeTeklaName)
        {
            // Returns true only for a recognised family. Both outputs start as the upper-cased
            // input, and an Unknown name keeps its spaces. For a known family, spaces are removed
            // from both. Then teklaName is rewritten for the UB, UC, HP, HD, IPE and HE families,
            // and alternativeTeklaName for HL, IPN and UPN. UAP and UPE get no rewrite.
            teklaName = axisName.ToUpper();
            alternativeTeklaName = teklaName;
            // The family is detected on the name as passed, before upper-casing, so the prefix
            // tests are case-sensitive.
            ProfileCategory axisProfileCategory = AxisCrossSectionToProfileCategory(axisName);

            if (axisProfileCategory != ProfileCategory.Unknown)
            {
                teklaName = ReplaceWhitespace(teklaName, "");
                alternativeTeklaName = ReplaceWhitespace(alternativeTeklaName, "");
                switch (axisProfileCategory)
                {
                    case ProfileCategory.UB:
                    case ProfileCategory.UC:
                    case ProfileCategory.HP:
                    {
                        // "UB 203x133x25" becomes "UB203X133X25" and then "UB203*133*25".
                        teklaName = teklaName.Replace("X", "*");
                        break;
                    }
                    case ProfileCategory.HD:
                    {
                        teklaName = teklaName.Replace("X", "*");
                        // HD also turns the decimal point into a comma, so "HD 320x74.2" gives
                        // "HD320*74,2".
                        teklaName = teklaName.Replace(".", ",");
                        break;
                    }
                    case ProfileCategory.IPE:
                    case ProfileCategory.IPEA:
                    case ProfileCategory.IPEO:
                    {
                        // "IPE 750x137" gives "IPE750/137".
                        teklaName = teklaName.Replace("X", "/");
                        break;
                    }
                    case ProfileCategory.HE:
                    case ProfileCategory.HEA:
                    case ProfileCategory.HEAA:
                    case ProfileCategory.HEB:
                    case ProfileCategory.HEM:
                    {
                        teklaName = teklaName.Replace("X", "*");

                        // Trailing letters move in front of the size. "HE 200 A" becomes "HE200A",
                        // whose one trailing letter is "A" and whose size, after the first two
                        // characters, is "200", giving "HEA200". Likewise, "HE 300 M" gives
                        // "HEM300" and "HE 200 AA" gives "HEAA200".
                        int numberOfLetters = NumberOfLettersAtEndOfString(teklaName);
                        string letters = teklaName.Substring(teklaName.Length - numberOfLetters);
                        string numbers = teklaName.Substring(0, teklaName.Length - numberOfLetters).Substring(2);

                        teklaName = "HE" + letters + numbers;

                        break;
                    }
                    case ProfileCategory.HL:
                    {
                        // Same rearrangement, but written only into alternativeTeklaName: "HL 1000
                        // A" keeps teklaName "HL1000A" and gives the alternative "HLA1000".
                        int numberOfLetters = NumberOfLettersAtEndOfString(teklaName);
                        string letters = teklaName.Substring(teklaName.Length - numberOfLetters);
                        string numbers = teklaName.Substring(0, teklaName.Length - numberOfLetters).Substring(2);

                        alternativeTeklaName = "HL" + letters + numbers;
                        break;
                    }
                    case ProfileCategory.IPN:
                    case ProfileCategory.UPN:
                    {
                        // Swaps the second and third characters, so "IPN 200" gives the
                        // alternative "INP200" and "UPN 100" gives "UNP100". The matched prefix
                        // guarantees at least three characters after spaces are removed, so both
                        // indexes exist.
                        var sb = new System.Text.StringBuilder(teklaName);
                        (sb[2], sb[1]) = (sb[1], sb[2]);
                        alternativeTeklaName = sb.ToString();
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
            }

            return axisProfileCategory != ProfileCategory.Unknown;
        }

        private static int NumberOfLettersAtEndOfString(string str)
        {
            // Counts whatever characters follow the last digit: "HE200A" gives 1 and "HE200" gives
            // 0. A string with no digit returns 0, not its length.
            for (int i = str.Length - 1; i >= 0; i--)
            {
                if (Char.IsNumber(str[i]))
                {
                    return str.Length - i - 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Checks if the material name in AxisVM can be found as a material name in Tekla.
        /// </summary>
        /// <returns>Material name exists or not.</returns>
        internal static bool MaterialNameExists(string materialString)
        {
            // The name counts as found when, after Select, IsMaterialEmpty reports at least one
            // field away from its default.
            var material = new MaterialItem();
            material.Select(materialString);
            return !IsMaterialEmpty(material);
        }

        internal static T ConvertMaterialTo<T>(this object value) where T : struct, IConvertible
        {
            // The value's string form is matched case-sensitively against T's member names. A
            // match parses to that member and anything else to MATERIAL_MISC, so T must define
            // that member or the fallback Parse throws ArgumentException. A null value throws at
            // ToString.
            if (Enum.IsDefined(typeof(T), value.ToString()))
            {
                return (T)Enum.Parse(typeof(T), value.ToString());
            }
            return (T)Enum.Parse(typeof(T), "MATERIAL_MISC");
        }

        private static ProfileCategory AxisCrossSectionToProfileCategory(string axisName)
        {
            // Prefixes include their trailing space, so "UB 203" is UB while "UBX" is not. The IPE
            // branch needs at least six characters and checks the A and O variants before plain
            // "IPE ". For "HE ", the last two or three characters choose M, B, AA or A, and
            // otherwise HE.
            if (axisName.Length >= 3)
            {
                string strToTest = axisName.Substring(0, 3);
                if (strToTest == "UB ")
                {
                    return ProfileCategory.UB;
                }
                else if (strToTest == "UC ")
                {
                    return ProfileCategory.UC;
                }
                else if (strToTest == "HP ")
                {
                    return ProfileCategory.HP;
                }
                else if (strToTest == "HD ")
                {
                    return ProfileCategory.HD;
                }
                else if (strToTest == "HL ")
                {
                    return ProfileCategory.HL;
                }

            }
            
            if (axisName.Length >= 4)
            {
                string strToTest = axisName.Substring(0, 4);
                if (strToTest == "IPN ")
                {
                    return ProfileCategory.IPN;
                }
                else if (strToTest == "UAP ")
                {
                    return ProfileCategory.UAP;
                }
                else if (strToTest == "UPE ")
                {
                    return ProfileCategory.UPE;
                }
                else if (strToTest == "UPN ")
                {
                    return ProfileCategory.UPN;
                }
                
            }

            if (axisName.Length >= 6)
            {
                // "IPE 80" has six characters and is IPE, while "IPE 8" has five and ends as
                // Unknown.
                string strToTest = axisName.Substring(0, 4);
                string strToTest2 = axisName.Substring(0, 6);
                if (strToTest2 == "IPE A ")
                {
                    return ProfileCategory.IPEA;
                }
                else if (strToTest2 == "IPE O ")
                {
                    return ProfileCategory.IPEO;
                }
                else if (strToTest == "IPE ")
                {
                    return ProfileCategory.IPE;
                }
                
            }

            if (axisName.Length >= 3)
            {
                string strToTest = axisName.Substring(0, 3);
                if (strToTest == "HE ")
                {
                    // "HE 200 B" ends in " B" and gives HEB. "HE 200 AA" ends in "AA", fails the
                    // two-character tests, then matches " AA" and gives HEAA. "HE 200" gives HE.
                    string termination = axisName.Substring(axisName.Length - 2);
                    if (termination == " M")
                    {
                        return ProfileCategory.HEM;
                    }
                    else if (termination == " B")
                    {
                        return ProfileCategory.HEB;
                    }
                    else if (axisName.Substring(axisName.Length - 3) == " AA")
                    {
                        return ProfileCategory.HEAA;
                    }
                    else if (termination == " A")
                    {
                        return ProfileCategory.HEA;
                    }

                    return ProfileCategory.HE;
                }
                
            }

            return ProfileCategory.Unknown;
        }

        public static T DeepClone<T>(this T obj)
        {
            // Copies by writing obj as JSON with DataContractJsonSerializer and reading it back,
            // so the copy shares no references with the input. Only members that serializer writes
            // survive; others come back at their defaults, and types it cannot handle throw.
            // Position is reset to 0 so the read starts at the beginning of what was just written.
            using var ms = new MemoryStream();
            var formatter = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
            formatter.WriteObject(ms, obj);
            ms.Position = 0;
            return (T)formatter.ReadObject(ms);
        }

        /// <summary>
        /// Calculates a point on a line at a specific distance from the start point.
        /// </summary>
        /// <param name="start">The start point of the line.</param>
        /// <param name="end">The end point of the line.</param>
        /// <param name="distance">The distance from the start point along the line.</param>
        /// <returns>A point on the line at the specified distance.</returns>
        public static Point GetPointOnLine(Point start, Point end, double distance)
        {
            // With start (0,0,0), end (0,0,10) and distance 4 the result is (0,0,4). The distance
            // is not clamped, so 15 gives (0,0,15), past the end, and -2 gives (0,0,-2), behind
            // the start.
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double dz = end.Z - start.Z;
            
            // Calculate the total length of the line
            double totalLength = Math.Sqrt(dx*dx + dy*dy + dz*dz);
            
            // If the line is zero-length, return the start point
            if (totalLength <= 0)
                return start;
            
            // Calculate the normalized direction vector
            double normalizedDx = dx / totalLength;
            double normalizedDy = dy / totalLength;
            double normalizedDz = dz / totalLength;
            
            // Calculate the new point
            return new Point(
                start.X + normalizedDx * distance,
                start.Y + normalizedDy * distance,
                start.Z + normalizedDz * distance
            );
        }
    }
}
