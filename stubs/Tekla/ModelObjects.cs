// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code. Model objects are plain data; the model keeps its own copies, so changes
// reach the model through Insert / Modify / Delete, and Select-ed objects are fresh copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public abstract class Object
    {
        public Identifier Identifier { get; internal set; } = new Identifier();
    }

    public abstract class ModelObject : Object
    {
        internal Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        /// <summary>The object this one belongs to (boolean or rebar father, component of a child part).</summary>
        internal Identifier OwnerId;

        internal virtual TeklaStructuresDatabaseTypeEnum DatabaseType
        {
            get { return TeklaStructuresDatabaseTypeEnum.UNKNOWN; }
        }

        /// <summary>A deep copy of this object (same runtime type, same Identifier).</summary>
        internal ModelObject CopyObject()
        {
            ModelObject copy = (ModelObject)MemberwiseClone();
            copy.Identifier = new Identifier(Identifier.ID, Identifier.GUID);
            copy.OwnerId = OwnerId == null ? null : new Identifier(OwnerId.ID, OwnerId.GUID);
            copy.UserProperties = new Dictionary<string, string>(UserProperties);
            copy.CopySubObjects();
            return copy;
        }

        /// <summary>Called on a fresh MemberwiseClone: replaces shared sub-objects by copies.</summary>
        internal virtual void CopySubObjects() { }

        /// <summary>Checks the object can go into the model and sets OwnerId; false refuses the insert.</summary>
        internal virtual bool Prepare(ModelData data) { return true; }

        private static int IndexIn(ModelData data, Identifier id)
        {
            if (id == null || id.ID == 0)
                return -1;
            return data.Objects.FindIndex(x => x.Identifier.ID == id.ID);
        }

        public bool Insert()
        {
            ModelData data = ModelData.Current;
            if (!Prepare(data))
                return false;
            Identifier = data.NewIdentifier();
            data.Objects.Add(CopyObject());
            return true;
        }

        public bool Modify()
        {
            ModelData data = ModelData.Current;
            int index = IndexIn(data, Identifier);
            // An operative part is kept by its boolean: modifying it changes the boolean's copy.
            BooleanPart holder = index < 0 && Identifier.ID != 0 ? data.Objects.OfType<BooleanPart>().FirstOrDefault(x => x.OperativePart?.Identifier.ID == Identifier.ID) : null;
            if (holder != null && Prepare(data))
            {
                holder.OperativePart = (Part)CopyObject();
                return true;
            }
            if (index < 0 || !Prepare(data))
                return false;
            ModelObject stored = data.Objects[index];
            ModelObject copy = CopyObject();
            // User properties are written to the model when set; keep the model's.
            copy.UserProperties = stored.UserProperties;
            data.Objects[index] = copy;
            return true;
        }

        /// <summary>Removes the object and everything that belongs to it (booleans, rebars, children).</summary>
        public bool Delete()
        {
            ModelData data = ModelData.Current;
            int index = IndexIn(data, Identifier);
            if (index < 0)
                return false;
            data.Objects.RemoveAt(index);
            foreach (ModelObject owned in data.Objects.Where(x => x.OwnerId != null && x.OwnerId.ID == Identifier.ID).ToList())
                owned.Delete();
            return true;
        }

        public bool GetUserProperty(string name, ref string value)
        {
            ModelData data = ModelData.Current;
            int index = IndexIn(data, Identifier);
            Dictionary<string, string> properties = index >= 0 ? data.Objects[index].UserProperties : UserProperties;
            if (name == null || !properties.TryGetValue(name, out string found))
                return false;
            value = found;
            return true;
        }

        /// <summary>On an inserted object the value goes straight to the model, as well as to this copy.</summary>
        public bool SetUserProperty(string name, string value)
        {
            if (name == null)
                return false;
            UserProperties[name] = value ?? "";
            ModelData data = ModelData.Current;
            int index = IndexIn(data, Identifier);
            if (index >= 0)
                data.Objects[index].UserProperties[name] = value ?? "";
            return true;
        }

        public bool GetReportProperty(string name, ref string value)
        {
            string result = ReportString(name);
            if (result == null)
                return false;
            value = result;
            return true;
        }

        public bool GetReportProperty(string name, ref double value)
        {
            double? result = ReportDouble(name);
            if (!result.HasValue)
                return false;
            value = result.Value;
            return true;
        }

        internal virtual string ReportString(string name) { return null; }

        internal virtual double? ReportDouble(string name) { return null; }

        /// <summary>The object's local coordinate system, in the current work plane.</summary>
        public CoordinateSystem GetCoordinateSystem()
        {
            Frame frame = LocalFrame() ?? Frame.Global;
            Frame plane = ModelData.Current.CurrentPlane.Frame;
            return new CoordinateSystem(plane.ToLocal(frame.Origin), plane.DirectionToLocal(frame.X), plane.DirectionToLocal(frame.Y));
        }

        /// <summary>The object's local frame in global coordinates (null: the global frame).</summary>
        internal virtual Frame LocalFrame() { return null; }

        /// <summary>The objects that belong to this one in the model (the parts of a component).</summary>
        public ModelObjectEnumerator GetChildren()
        {
            return new ModelObjectEnumerator(ModelData.Current.Objects
                .Where(x => x.OwnerId != null && x.OwnerId.ID == Identifier.ID && !(x is Boolean) && !(x is Reinforcement))
                .Select(x => x.CopyObject()));
        }
    }

    public class Material
    {
        public string MaterialString { get; set; } = "";
    }

    public class Profile
    {
        public string ProfileString { get; set; } = "";
    }

    public class Position
    {
        public enum DepthEnum { MIDDLE, FRONT, BEHIND }

        public enum PlaneEnum { MIDDLE, LEFT, RIGHT }

        public enum RotationEnum { TOP, FRONT, BELOW, BACK }

        public DepthEnum Depth { get; set; } = DepthEnum.MIDDLE;
        public double DepthOffset { get; set; }
        public PlaneEnum Plane { get; set; } = PlaneEnum.MIDDLE;
        public double PlaneOffset { get; set; }
        public RotationEnum Rotation { get; set; } = RotationEnum.TOP;
        public double RotationOffset { get; set; }

        internal Position Copy()
        {
            return (Position)MemberwiseClone();
        }

        /// <summary>Rotation about the part axis in degrees: TOP 0, FRONT 90, BELOW 180, BACK 270, plus the offset.</summary>
        internal double RotationDegrees
        {
            get { return 90.0 * (int)Rotation + RotationOffset; }
        }

        /// <summary>Centre of a size-long section side from the reference line: FRONT/LEFT put it on the positive side.</summary>
        internal double DepthShift(double size)
        {
            double shift = Depth == DepthEnum.FRONT ? size / 2 : Depth == DepthEnum.BEHIND ? -size / 2 : 0;
            return shift + DepthOffset;
        }

        internal double PlaneShift(double size)
        {
            double shift = Plane == PlaneEnum.LEFT ? size / 2 : Plane == PlaneEnum.RIGHT ? -size / 2 : 0;
            return shift + PlaneOffset;
        }
    }

    public abstract class Part : ModelObject
    {
        public string Name { get; set; } = "";
        public string Class { get; set; } = "";
        public Material Material { get; internal set; } = new Material();
        public Profile Profile { get; internal set; } = new Profile();
        public Position Position { get; internal set; } = new Position();

        internal override TeklaStructuresDatabaseTypeEnum DatabaseType
        {
            get { return TeklaStructuresDatabaseTypeEnum.PART; }
        }

        internal override void CopySubObjects()
        {
            Material = new Material { MaterialString = Material.MaterialString };
            Profile = new Profile { ProfileString = Profile.ProfileString };
            Position = Position.Copy();
        }

        /// <summary>"MATERIAL.STRENGTH_CLASS": the leading grade of the material name (S235JR gives S235, C25/30 gives C25/30).</summary>
        internal override string ReportString(string name)
        {
            if (name == "MATERIAL.STRENGTH_CLASS")
            {
                Match match = Regex.Match(Material.MaterialString ?? "", @"^[A-Za-z]+\s?\d+(/\d+)?");
                return match.Success ? match.Value : null;
            }
            return null;
        }

        /// <summary>The faces of the part's body in global coordinates: faces of loops of points.</summary>
        internal abstract List<List<List<Point>>> BodyFaces();

        /// <summary>The points of the reference line in global coordinates.</summary>
        internal abstract List<Point> ReferencePoints();

        /// <summary>The body of the part, reported in the work plane that is current now.</summary>
        public Solid GetSolid()
        {
            return new Solid(BodyFaces(), ModelData.Current.CurrentPlane.Frame);
        }

        public ArrayList GetReferenceLine(bool withCutsFittings)
        {
            Frame plane = ModelData.Current.CurrentPlane.Frame;
            return new ArrayList(ReferencePoints().Select(p => plane.ToLocal(p)).ToList());
        }

        /// <summary>The booleans (cuts) whose father is this part.</summary>
        public ModelObjectEnumerator GetBooleans()
        {
            return new ModelObjectEnumerator(ModelData.Current.Objects
                .Where(x => x is Boolean && x.OwnerId != null && x.OwnerId.ID == Identifier.ID)
                .Select(x => x.CopyObject()));
        }

        /// <summary>Box faces of a straight piece from start to end with this part's profile and position.</summary>
        internal List<List<List<Point>>> BoxFaces(Point start, Point end)
        {
            Frame frame = BeamFrame(start, end, Position.RotationDegrees);
            ProfileSize.Of(Profile.ProfileString, out double height, out double width);
            double length = Math.Sqrt(Frame.Dot(end - start, end - start));
            double yc = Position.DepthShift(height), zc = Position.PlaneShift(width);
            double y0 = yc - height / 2, y1 = yc + height / 2, z0 = zc - width / 2, z1 = zc + width / 2;
            Func<double, double, double, Point> g = frame.ToGlobal;
            Point[] c =
            {
                g(0, y0, z0), g(0, y1, z0), g(0, y1, z1), g(0, y0, z1),
                g(length, y0, z0), g(length, y1, z0), g(length, y1, z1), g(length, y0, z1),
            };
            return new List<List<List<Point>>>
            {
                Face(c[0], c[3], c[2], c[1]), Face(c[4], c[5], c[6], c[7]),
                Face(c[0], c[1], c[5], c[4]), Face(c[1], c[2], c[6], c[5]),
                Face(c[2], c[3], c[7], c[6]), Face(c[3], c[0], c[4], c[7]),
            };
        }

        internal static List<List<Point>> Face(params Point[] loop)
        {
            return new List<List<Point>> { loop.ToList() };
        }

        /// <summary>
        /// Frame of a straight member: X from start to end; Y is global Z made square to X (global
        /// X for a vertical member), turned about X by the rotation.
        /// </summary>
        internal static Frame BeamFrame(Point start, Point end, double rotationDegrees)
        {
            Vector x = Frame.Unit(end - start);
            if (Frame.Dot(x, x) < 0.5)
                x = new Vector(1, 0, 0);
            Vector reference = Math.Abs(x.Z) > 0.999 ? new Vector(1, 0, 0) : new Vector(0, 0, 1);
            double along = Frame.Dot(reference, x);
            Vector y = Frame.Unit(new Vector(reference.X - along * x.X, reference.Y - along * x.Y, reference.Z - along * x.Z));
            Vector z = Frame.Cross(x, y);
            double a = rotationDegrees * Math.PI / 180.0;
            Vector turned = new Vector(y.X * Math.Cos(a) + z.X * Math.Sin(a), y.Y * Math.Cos(a) + z.Y * Math.Sin(a), y.Z * Math.Cos(a) + z.Z * Math.Sin(a));
            return new Frame(start, x, turned);
        }

        internal static Point Copy(Point p)
        {
            return p == null ? null : new Point(p.X, p.Y, p.Z);
        }
    }

    public class Beam : Part
    {
        public enum BeamTypeEnum
        {
            BEAM,
            PANEL,
            STRIP_FOOTING,
            PAD_FOOTING,
            COLUMN,
            BEAM_TYPE_WELD_PLANE,
            BEAM_TYPE_WELD_POLYGON,
        }

        public Beam() : this(BeamTypeEnum.BEAM) { }

        public Beam(BeamTypeEnum beamType)
        {
            Type = beamType;
        }

        public Beam(Point startPoint, Point endPoint) : this(BeamTypeEnum.BEAM)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public BeamTypeEnum Type { get; internal set; }
        public Point StartPoint { get; set; } = new Point(0, 0, 0);
        public Point EndPoint { get; set; } = new Point(0, 0, 0);

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            StartPoint = Copy(StartPoint);
            EndPoint = Copy(EndPoint);
        }

        /// <summary>A beam needs two distinct end points.</summary>
        internal override bool Prepare(ModelData data)
        {
            return StartPoint != null && EndPoint != null && Frame.Dot(EndPoint - StartPoint, EndPoint - StartPoint) > 1e-6;
        }

        internal override Frame LocalFrame()
        {
            return BeamFrame(StartPoint, EndPoint, Position.RotationDegrees);
        }

        /// <summary>"RADIUS": a straight beam has radius 0.</summary>
        internal override double? ReportDouble(string name)
        {
            return name == "RADIUS" ? 0.0 : (double?)null;
        }

        internal override List<List<List<Point>>> BodyFaces()
        {
            return BoxFaces(StartPoint, EndPoint);
        }

        internal override List<Point> ReferencePoints()
        {
            return new List<Point> { StartPoint, EndPoint };
        }
    }

    public class Chamfer
    {
        public enum ChamferTypeEnum { CHAMFER_NONE, CHAMFER_ROUNDING }

        public Chamfer() { }

        public Chamfer(double X, double Y, ChamferTypeEnum Type)
        {
            this.X = X;
            this.Y = Y;
            this.Type = Type;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public ChamferTypeEnum Type { get; set; } = ChamferTypeEnum.CHAMFER_NONE;
    }

    public class ContourPoint : Point
    {
        public ContourPoint(Point P, Chamfer C) : base(P.X, P.Y, P.Z)
        {
            Chamfer = C ?? new Chamfer();
        }

        public Chamfer Chamfer { get; set; }

        internal ContourPoint Copy()
        {
            return new ContourPoint(new Point(X, Y, Z), new Chamfer(Chamfer.X, Chamfer.Y, Chamfer.Type));
        }
    }

    public class Contour
    {
        public Contour() { }

        /// <summary>The points, each a ContourPoint.</summary>
        public ArrayList ContourPoints { get; internal set; } = new ArrayList();

        public void AddContourPoint(ContourPoint Point)
        {
            ContourPoints.Add(Point);
        }

        internal Contour Copy()
        {
            Contour copy = new Contour();
            foreach (ContourPoint point in ContourPoints)
                copy.ContourPoints.Add(point.Copy());
            return copy;
        }

        internal List<Point> Points()
        {
            return ContourPoints.Cast<Point>().ToList();
        }
    }

    public class ContourPlate : Part
    {
        public ContourPlate() { }

        public Contour Contour { get; set; } = new Contour();

        public bool AddContourPoint(ContourPoint contourPoint)
        {
            Contour.AddContourPoint(contourPoint);
            return true;
        }

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            Contour = (Contour ?? new Contour()).Copy();
        }

        /// <summary>A plate needs at least three contour points.</summary>
        internal override bool Prepare(ModelData data)
        {
            return Contour != null && Contour.ContourPoints.Count >= 3;
        }

        /// <summary>Unit normal of the contour (Newell's method); +Z if the contour is degenerate.</summary>
        internal Vector Normal()
        {
            List<Point> points = Contour.Points();
            double nx = 0, ny = 0, nz = 0;
            for (int i = 0; i < points.Count; i++)
            {
                Point a = points[i], b = points[(i + 1) % points.Count];
                nx += (a.Y - b.Y) * (a.Z + b.Z);
                ny += (a.Z - b.Z) * (a.X + b.X);
                nz += (a.X - b.X) * (a.Y + b.Y);
            }
            Vector n = Frame.Unit(new Vector(nx, ny, nz));
            return Frame.Dot(n, n) < 0.5 ? new Vector(0, 0, 1) : n;
        }

        /// <summary>Origin at the first contour point, X along the first edge, Z along the plate normal.</summary>
        internal override Frame LocalFrame()
        {
            List<Point> points = Contour.Points();
            if (points.Count < 2)
                return null;
            Vector n = Normal();
            Vector x = Frame.Unit(points[1] - points[0]);
            return new Frame(points[0], x, Frame.Cross(n, x));
        }

        internal override List<List<List<Point>>> BodyFaces()
        {
            List<Point> points = Contour.Points();
            Vector n = Normal();
            double thickness = ProfileSize.PlateThickness(Profile.ProfileString);
            double centre = Position.DepthShift(thickness);
            Func<Point, double, Point> shifted = (p, d) => new Point(p.X + n.X * d, p.Y + n.Y * d, p.Z + n.Z * d);
            List<Point> bottom = points.Select(p => shifted(p, centre - thickness / 2)).ToList();
            List<Point> top = points.Select(p => shifted(p, centre + thickness / 2)).ToList();
            List<List<List<Point>>> faces = new List<List<List<Point>>>();
            faces.Add(new List<List<Point>> { Enumerable.Reverse(bottom).ToList() });
            faces.Add(new List<List<Point>> { top });
            for (int i = 0; i < points.Count; i++)
            {
                int j = (i + 1) % points.Count;
                faces.Add(Face(bottom[i], bottom[j], top[j], top[i]));
            }
            return faces;
        }

        internal override List<Point> ReferencePoints()
        {
            return Contour.Points();
        }
    }

    public class PolyBeam : Part
    {
        public PolyBeam() { }

        public Contour Contour { get; internal set; } = new Contour();

        public bool AddContourPoint(ContourPoint contourPoint)
        {
            Contour.AddContourPoint(contourPoint);
            return true;
        }

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            Contour = Contour.Copy();
        }

        internal override bool Prepare(ModelData data)
        {
            return Contour.ContourPoints.Count >= 2;
        }

        internal override Frame LocalFrame()
        {
            List<Point> points = Contour.Points();
            return points.Count < 2 ? null : BeamFrame(points[0], points[1], Position.RotationDegrees);
        }

        /// <summary>"RADIUS": the radius of the first rounded contour point, 0 if none is rounded.</summary>
        internal override double? ReportDouble(string name)
        {
            if (name != "RADIUS")
                return null;
            ContourPoint rounded = Contour.ContourPoints.Cast<ContourPoint>()
                .FirstOrDefault(p => p.Chamfer != null && p.Chamfer.Type == Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING && p.Chamfer.X > 0);
            return rounded == null ? 0.0 : rounded.Chamfer.X;
        }

        /// <summary>One box per straight segment between contour points (roundings are not drawn).</summary>
        internal override List<List<List<Point>>> BodyFaces()
        {
            List<Point> points = Contour.Points();
            List<List<List<Point>>> faces = new List<List<List<Point>>>();
            for (int i = 0; i + 1 < points.Count; i++)
                faces.AddRange(BoxFaces(points[i], points[i + 1]));
            return faces;
        }

        internal override List<Point> ReferencePoints()
        {
            return Contour.Points();
        }
    }

    /// <summary>A part with free-form geometry; the stand-in gives it a box from its start to end point.</summary>
    public class Brep : Part
    {
        internal Point StartPoint = new Point(0, 0, 0);
        internal Point EndPoint = new Point(0, 0, 0);

        internal Brep() { }

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            StartPoint = Copy(StartPoint);
            EndPoint = Copy(EndPoint);
        }

        internal override Frame LocalFrame()
        {
            return BeamFrame(StartPoint, EndPoint, Position.RotationDegrees);
        }

        internal override List<List<List<Point>>> BodyFaces()
        {
            return BoxFaces(StartPoint, EndPoint);
        }

        internal override List<Point> ReferencePoints()
        {
            return new List<Point> { StartPoint, EndPoint };
        }
    }

    /// <summary>A component; its parts are the objects that belong to it (GetChildren).</summary>
    public class Component : ModelObject
    {
        internal Component() { }
    }

    public class CustomPart : ModelObject
    {
        internal CustomPart() { }
    }

    public class Grid : ModelObject
    {
        internal Grid() { }

        /// <summary>Z levels as Tekla writes them, e.g. "0.00 3000.00".</summary>
        public string CoordinateZ { get; internal set; } = "0.00";

        /// <summary>Labels of the Z levels, e.g. "+0 +3000".</summary>
        public string LabelZ { get; internal set; } = "+0";

        internal override TeklaStructuresDatabaseTypeEnum DatabaseType
        {
            get { return TeklaStructuresDatabaseTypeEnum.GRID; }
        }
    }

    public abstract class Boolean : ModelObject
    {
        /// <summary>The part that the boolean cuts.</summary>
        public ModelObject Father { get; set; }

        /// <summary>A boolean needs a father that is in the model.</summary>
        internal override bool Prepare(ModelData data)
        {
            if (Father == null || data.Find(Father.Identifier.ID) == null)
                return false;
            OwnerId = new Identifier(Father.Identifier.ID, Father.Identifier.GUID);
            return true;
        }
    }

    public class BooleanPart : Boolean
    {
        public BooleanPart() { }

        /// <summary>The class that marks a part as a cutting (operative) part.</summary>
        public static string BooleanOperativeClassName
        {
            get { return "BlOpCl"; }
        }

        /// <summary>The cutting part, kept by the boolean (it stays when the part itself is deleted).</summary>
        public Part OperativePart { get; internal set; }

        public bool SetOperativePart(Part Part)
        {
            if (Part == null)
                return false;
            OperativePart = (Part)Part.CopyObject();
            return true;
        }

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            OperativePart = (Part)OperativePart?.CopyObject();
        }

        internal override bool Prepare(ModelData data)
        {
            return OperativePart != null && base.Prepare(data);
        }
    }

    public abstract class Reinforcement : ModelObject
    {
        public string Name { get; set; } = "";
        public int Class { get; set; }
        public string Grade { get; set; } = "";
        public ModelObject Father { get; set; }
        /// <summary>Bending radii (doubles).</summary>
        public ArrayList RadiusValues { get; internal set; } = new ArrayList();

        internal override void CopySubObjects()
        {
            RadiusValues = new ArrayList(RadiusValues);
        }

        /// <summary>A rebar needs a father that is in the model.</summary>
        internal override bool Prepare(ModelData data)
        {
            if (Father == null || data.Find(Father.Identifier.ID) == null)
                return false;
            OwnerId = new Identifier(Father.Identifier.ID, Father.Identifier.GUID);
            return true;
        }

        internal static Polygon CopyPolygon(Polygon polygon)
        {
            if (polygon == null)
                return null;
            Polygon copy = new Polygon();
            foreach (object p in polygon.Points)
                copy.Points.Add(p is Point point ? new Point(point.X, point.Y, point.Z) : p);
            return copy;
        }
    }

    public abstract class BaseRebarGroup : Reinforcement
    {
        public enum RebarGroupSpacingTypeEnum { SPACING_TYPE_UNDEFINED, SPACING_TYPE_EXACT_NUMBER }

        public string Size { get; set; } = "";
        public Point StartPoint { get; set; } = new Point(0, 0, 0);
        public Point EndPoint { get; set; } = new Point(0, 0, 0);
        public RebarGroupSpacingTypeEnum SpacingType { get; set; } = RebarGroupSpacingTypeEnum.SPACING_TYPE_UNDEFINED;
        /// <summary>Spacing values (doubles); for EXACT_NUMBER the number of bars.</summary>
        public ArrayList Spacings { get; internal set; } = new ArrayList();

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            StartPoint = Part.Copy(StartPoint);
            EndPoint = Part.Copy(EndPoint);
            Spacings = new ArrayList(Spacings);
        }
    }

    public class RebarGroup : BaseRebarGroup
    {
        public RebarGroup() { }

        /// <summary>Bar shapes, each a Polygon.</summary>
        public ArrayList Polygons { get; internal set; } = new ArrayList();

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            Polygons = new ArrayList(Polygons.Cast<object>().Select(p => p is Polygon polygon ? CopyPolygon(polygon) : p).ToList());
        }
    }

    public class SingleRebar : Reinforcement
    {
        public SingleRebar() { }

        public string Size { get; set; } = "";
        public Polygon Polygon { get; set; } = new Polygon();

        internal override void CopySubObjects()
        {
            base.CopySubObjects();
            Polygon = CopyPolygon(Polygon);
        }
    }

    public class Polygon
    {
        public Polygon() { }

        /// <summary>The points of the polygon (Point objects).</summary>
        public ArrayList Points { get; internal set; } = new ArrayList();
    }

    /// <summary>The body of a part; points are in the work plane current when GetSolid was called.</summary>
    public class Solid
    {
        private readonly List<List<List<Point>>> faces;

        internal Solid(List<List<List<Point>>> globalFaces, Frame plane)
        {
            faces = globalFaces.Select(f => f.Select(l => l.Select(p => plane.ToLocal(p)).ToList()).ToList()).ToList();
            List<Point> all = faces.SelectMany(f => f.SelectMany(l => l)).ToList();
            if (all.Count == 0)
                all.Add(new Point(0, 0, 0));
            MinimumPoint = new Point(all.Min(p => p.X), all.Min(p => p.Y), all.Min(p => p.Z));
            MaximumPoint = new Point(all.Max(p => p.X), all.Max(p => p.Y), all.Max(p => p.Z));
        }

        public Point MinimumPoint { get; }

        public Point MaximumPoint { get; }

        public global::Tekla.Structures.Solid.FaceEnumerator GetFaceEnumerator()
        {
            return new global::Tekla.Structures.Solid.FaceEnumerator(faces);
        }
    }

    /// <summary>Sizes of a profile for drawing bodies: section height (local y) and width (local z).</summary>
    internal static class ProfileSize
    {
        private static double Number(string text)
        {
            return double.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "h*b" gives height h and width b; "PLt*b" thickness t (width) and b (height); "PLt" and
        /// "Dd" square sizes; library names use the catalog's h and b (or d); unknown gives 0.
        /// </summary>
        internal static void Of(string profile, out double height, out double width)
        {
            height = width = 0;
            string text = (profile ?? "").Trim();
            Match m;
            if ((m = Regex.Match(text, @"^PL(\d+(?:[.,]\d+)?)(?:\*(\d+(?:[.,]\d+)?))?$", RegexOptions.IgnoreCase)).Success)
            {
                width = Number(m.Groups[1].Value);
                height = m.Groups[2].Success ? Number(m.Groups[2].Value) : width;
                return;
            }
            if ((m = Regex.Match(text, @"^(\d+(?:[.,]\d+)?)\*(\d+(?:[.,]\d+)?)$")).Success)
            {
                height = Number(m.Groups[1].Value);
                width = Number(m.Groups[2].Value);
                return;
            }
            if ((m = Regex.Match(text, @"^D(\d+(?:[.,]\d+)?)$", RegexOptions.IgnoreCase)).Success)
            {
                height = width = Number(m.Groups[1].Value);
                return;
            }
            Tekla.Structures.Catalogs.LibraryProfileItem item = new Tekla.Structures.Catalogs.LibraryProfileItem();
            if (text.Length > 0 && item.Select(text) && item.aProfileItemParameters != null)
            {
                List<Tekla.Structures.Catalogs.ProfileItemParameter> parameters = item.aProfileItemParameters.Cast<Tekla.Structures.Catalogs.ProfileItemParameter>().ToList();
                Func<string, double> value = symbol => parameters.FirstOrDefault(p => string.Equals(p.Symbol, symbol, StringComparison.OrdinalIgnoreCase))?.Value ?? 0;
                height = value("h");
                width = value("b");
                if (height == 0 && width == 0)
                    height = width = value("d");
                if (width == 0) width = height;
                if (height == 0) height = width;
            }
        }

        /// <summary>Thickness of a plate profile "PLt" (or the first number of the string).</summary>
        internal static double PlateThickness(string profile)
        {
            Match m = Regex.Match(profile ?? "", @"(\d+(?:[.,]\d+)?)");
            return m.Success ? Number(m.Groups[1].Value) : 0;
        }
    }
}
