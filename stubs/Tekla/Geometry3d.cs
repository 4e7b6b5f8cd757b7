// Stand-in for Tekla Structures, written from this plug-in's calls (TeklaApiDLL); not the Tekla product.
// Tekla.Structures.Geometry3d: plain 3D maths in millimetres, only what the plug-in calls
// plus the frame helpers (CoordinateSystem.ToLocal/ToGlobal) the stand-in's Model half uses.
using System;
using System.Globalization;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>A point; X/Y/Z are settable. Value equality on a grid of Epsilon (1e-4 mm).</summary>
    public class Point
    {
        /// <summary>Coordinates are compared after rounding to this step (mm), so that
        /// equality is an equivalence and the hash code agrees with it.</summary>
        private const double Epsilon = 1e-4;

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point() { }
        public Point(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point(Point point) { X = point.X; Y = point.Y; Z = point.Z; }

        public static Point operator +(Point p1, Point p2) => new Point(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
        public static Point operator -(Point p1, Point p2) => new Point(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);

        public static bool operator ==(Point p1, Point p2)
        {
            if (ReferenceEquals(p1, p2)) return true;
            if (p1 is null || p2 is null) return false;
            return Q(p1.X) == Q(p2.X) && Q(p1.Y) == Q(p2.Y) && Q(p1.Z) == Q(p2.Z);
        }

        public static bool operator !=(Point p1, Point p2) => !(p1 == p2);

        public override bool Equals(object obj) => obj is Point p && this == p;

        public override int GetHashCode()
        {
            unchecked
            {
                int h = Q(X).GetHashCode();
                h = h * 397 ^ Q(Y).GetHashCode();
                return h * 397 ^ Q(Z).GetHashCode();
            }
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:0.000}, {1:0.000}, {2:0.000})", X, Y, Z);

        private static long Q(double v) => (long)Math.Round(v / Epsilon);
    }

    /// <summary>A direction; shares the coordinates of <see cref="Point"/>.</summary>
    public class Vector : Point
    {
        public Vector() { }
        public Vector(double x, double y, double z) : base(x, y, z) { }
        public Vector(Point point) : base(point) { }

        /// <summary>this × vector (right-handed), a new Vector; this is not changed.</summary>
        public Vector Cross(Vector vector) =>
            new Vector(Y * vector.Z - Z * vector.Y, Z * vector.X - X * vector.Z, X * vector.Y - Y * vector.X);

        public double Dot(Vector vector) => X * vector.X + Y * vector.Y + Z * vector.Z;

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>Unit vector of this, a new instance; a zero vector stays zero.</summary>
        public Vector GetNormal()
        {
            double l = GetLength();
            return l < 1e-12 ? new Vector(0, 0, 0) : new Vector(X / l, Y / l, Z / l);
        }

        public static Vector operator *(double d, Vector v) => new Vector(d * v.X, d * v.Y, d * v.Z);
        public static Vector operator *(Vector v, double d) => d * v;
    }

    public interface ICurve
    {
        Point StartPoint { get; }
        Point EndPoint { get; }
    }

    public class LineSegment : ICurve
    {
        public LineSegment(Point point1, Point point2)
        {
            StartPoint = new Point(point1);
            EndPoint = new Point(point2);
        }

        public Point StartPoint { get; }
        public Point EndPoint { get; }
    }

    public class Arc : ICurve
    {
        /// <summary>Arc from start through pointOnArc to end. Throws ArgumentException when the
        /// three points are collinear or two of them coincide.</summary>
        public Arc(Point startPoint, Point endPoint, Point pointOnArc)
        {
            var a = new Vector(startPoint - pointOnArc);
            var b = new Vector(endPoint - pointOnArc);
            var axb = a.Cross(b);
            double scale = Math.Max(a.GetLength(), b.GetLength());
            if (scale < 1e-9 || axb.GetLength() < 1e-9 * scale * scale
                || Distance.PointToPoint(startPoint, endPoint) < 1e-9 * scale)
                throw new ArgumentException("Arc points are collinear or coincide.");

            // circumcentre: C + ((|a|² b − |b|² a) × (a × b)) / (2 |a × b|²)
            var t = new Vector(a.Dot(a) * b - b.Dot(b) * a).Cross(axb);
            double d = 2 * axb.Dot(axb);
            CenterPoint = pointOnArc + (Point)((1 / d) * t);
            // orientation start → middle → end: (m − s) × (e − m)
            Normal = new Vector(pointOnArc - startPoint).Cross(new Vector(endPoint - pointOnArc)).GetNormal();
            StartPoint = new Point(startPoint);
            EndPoint = new Point(endPoint);
            Radius = Distance.PointToPoint(CenterPoint, startPoint);
        }

        /// <summary>Arc about centerPoint from startPoint, turning by deltaAngleRadians
        /// (right-handed) about normal.</summary>
        public Arc(Point centerPoint, Point startPoint, Vector normal, double deltaAngleRadians)
        {
            var n = normal.GetNormal();
            var r = new Vector(startPoint - centerPoint);
            double c = Math.Cos(deltaAngleRadians), s = Math.Sin(deltaAngleRadians);
            // Rodrigues: r cos + (n × r) sin + n (n·r)(1 − cos)
            var rot = c * r + s * n.Cross(r) + (n.Dot(r) * (1 - c)) * n;
            CenterPoint = new Point(centerPoint);
            StartPoint = new Point(startPoint);
            EndPoint = centerPoint + rot;
            Normal = n;
            Radius = r.GetLength();
        }

        public Point CenterPoint { get; }
        public Point StartPoint { get; }
        public Point EndPoint { get; }
        public Vector Normal { get; }
        public double Radius { get; }
    }

    public class Line
    {
        public Line() { Origin = new Point(); Direction = new Vector(); }
        public Line(Point point, Vector direction) { Origin = new Point(point); Direction = new Vector(direction); }
        public Line(Point p1, Point p2) { Origin = new Point(p1); Direction = new Vector(p2 - p1); }

        public Point Origin { get; set; }
        public Vector Direction { get; set; }
    }

    public class GeometricPlane
    {
        public GeometricPlane(Point origin, Vector normal) { Origin = new Point(origin); Normal = new Vector(normal); }
        public GeometricPlane(Point origin, Vector xAxis, Vector yAxis) { Origin = new Point(origin); Normal = xAxis.Cross(yAxis); }

        public Point Origin { get; set; }
        public Vector Normal { get; set; }
    }

    public static class Projection
    {
        /// <summary>Orthogonal projection of point onto plane.</summary>
        public static Point PointToPlane(Point point, GeometricPlane plane)
        {
            var n = plane.Normal.GetNormal();
            double d = new Vector(point - plane.Origin).Dot(n);
            return point - (Point)(d * n);
        }
    }

    public static class Intersection
    {
        /// <summary>Shortest segment between two lines: StartPoint on line1, EndPoint on line2;
        /// null for parallel lines or a zero direction.</summary>
        public static LineSegment LineToLine(Line line1, Line line2)
        {
            Vector u = line1.Direction, v = line2.Direction;
            var w = new Vector(line1.Origin - line2.Origin);
            double a = u.Dot(u), b = u.Dot(v), c = v.Dot(v), d = u.Dot(w), e = v.Dot(w);
            double den = a * c - b * b;
            if (a < 1e-18 || c < 1e-18 || den <= 1e-12 * a * c) return null;
            double s = (b * e - c * d) / den, t = (a * e - b * d) / den;
            return new LineSegment(line1.Origin + (Point)(s * u), line2.Origin + (Point)(t * v));
        }

        /// <summary>Point where line meets plane; null if parallel.</summary>
        public static Point LineToPlane(Line line, GeometricPlane plane)
        {
            var n = plane.Normal.GetNormal();
            var dir = line.Direction.GetNormal();
            double den = dir.Dot(n);
            if (Math.Abs(den) < 1e-12) return null;
            double t = new Vector(plane.Origin - line.Origin).Dot(n) / den;
            return line.Origin + (Point)(t * dir);
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point point1, Point point2) => new Vector(point1 - point2).GetLength();
    }

    /// <summary>Origin and two axes, stored as given. ToLocal/ToGlobal use the orthonormal frame
    /// x = unit(AxisX), z = unit(AxisX × AxisY), y = z × x.</summary>
    public class CoordinateSystem
    {
        public CoordinateSystem() : this(new Point(0, 0, 0), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = new Point(origin);
            AxisX = new Vector(axisX);
            AxisY = new Vector(axisY);
        }

        public Point Origin { get; set; }
        public Vector AxisX { get; set; }
        public Vector AxisY { get; set; }

        private void Frame(out Vector x, out Vector y, out Vector z)
        {
            x = AxisX.GetNormal();
            z = AxisX.Cross(AxisY).GetNormal();
            y = z.Cross(x);
        }

        /// <summary>Global point → coordinates in this frame.</summary>
        public Point ToLocal(Point global)
        {
            Frame(out var x, out var y, out var z);
            var d = new Vector(global - Origin);
            return new Point(d.Dot(x), d.Dot(y), d.Dot(z));
        }

        /// <summary>Coordinates in this frame → global point.</summary>
        public Point ToGlobal(Point local)
        {
            Frame(out var x, out var y, out var z);
            return Origin + (Point)(local.X * x + local.Y * y + local.Z * z);
        }

        /// <summary>Global direction → direction in this frame (no translation).</summary>
        public Vector ToLocalDirection(Vector global)
        {
            Frame(out var x, out var y, out var z);
            return new Vector(global.Dot(x), global.Dot(y), global.Dot(z));
        }

        /// <summary>Direction in this frame → global direction (no translation).</summary>
        public Vector ToGlobalDirection(Vector local)
        {
            Frame(out var x, out var y, out var z);
            return new Vector(local.X * x + local.Y * y + local.Z * z);
        }
    }

    public class OBB
    {
        public OBB(Point center, Vector axis0, Vector axis1, Vector axis2, double extent0, double extent1, double extent2)
        {
            Center = new Point(center);
            Axis0 = new Vector(axis0); Axis1 = new Vector(axis1); Axis2 = new Vector(axis2);
            Extent0 = extent0; Extent1 = extent1; Extent2 = extent2;
        }

        public Point Center { get; set; }
        public Vector Axis0 { get; set; }
        public Vector Axis1 { get; set; }
        public Vector Axis2 { get; set; }
        public double Extent0 { get; set; }
        public double Extent1 { get; set; }
        public double Extent2 { get; set; }
    }

    /// <summary>Only named in a using alias by the plug-in (ReinforcementImport.cs).</summary>
    public class Matrix { }
}
