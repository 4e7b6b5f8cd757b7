// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code. The model is kept in memory and read from / written to a plain XML file
// (ModelFile.cs); Model.Open names the file that the next `new Model()` and `new Analysis()` see.
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Analysis;
using Tekla.Structures.Filtering;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>The open model: its objects, analysis models, info and the current work plane.</summary>
    internal sealed class ModelData
    {
        internal static ModelData Current = new ModelData();

        internal string Path;
        internal ProjectInfo ProjectInfo = new ProjectInfo();
        internal ModelInfo ModelInfo = new ModelInfo();
        /// <summary>Stored copies of the inserted objects, in insertion order.</summary>
        internal List<ModelObject> Objects = new List<ModelObject>();
        internal List<AnalysisModel> AnalysisModels = new List<AnalysisModel>();
        internal TransformationPlane CurrentPlane = new TransformationPlane();
        internal List<UI.View> Views = new List<UI.View> { new UI.View() };
        internal int LastId;

        internal Identifier NewIdentifier()
        {
            LastId++;
            return new Identifier(LastId, System.Guid.NewGuid());
        }

        internal ModelObject Find(int id)
        {
            return Objects.FirstOrDefault(x => x.Identifier.ID == id);
        }
    }

    public class Model
    {
        /// <summary>Connects to the model that is open (see Open); an empty model if none is.</summary>
        public Model() { }

        private ModelData data
        {
            get { return ModelData.Current; }
        }

        /// <summary>
        /// Host and test entry: reads the model file at path and makes it the open model; later
        /// CommitChanges calls write it back to the same path. Returns false if there is no such file
        /// (a file that is not a model file throws).
        /// </summary>
        public static bool Open(string path)
        {
            ModelData loaded = ModelFile.Load(path);
            if (loaded == null)
                return false;
            ModelData.Current = loaded;
            return true;
        }

        /// <summary>Writes the model to the file it was opened from.</summary>
        public bool CommitChanges()
        {
            if (string.IsNullOrEmpty(data.Path))
                return false;
            ModelFile.Save(data, data.Path);
            return true;
        }

        public ModelInfo GetInfo()
        {
            return data.ModelInfo;
        }

        public ProjectInfo GetProjectInfo()
        {
            return data.ProjectInfo;
        }

        public ModelObjectSelector GetModelObjectSelector()
        {
            return new ModelObjectSelector(data);
        }

        public WorkPlaneHandler GetWorkPlaneHandler()
        {
            return new WorkPlaneHandler(data);
        }

        /// <summary>A copy of the object with this ID, of its own runtime type; null if there is none.</summary>
        public ModelObject SelectModelObject(Identifier ID)
        {
            if (ID == null)
                return null;
            ModelObject stored = data.Find(ID.ID);
            return stored?.CopyObject();
        }
    }

    public class ModelInfo
    {
        public string ModelName { get; set; } = "";
        public int CurrentPhase { get; set; } = 1;
    }

    public class ProjectInfo
    {
        public string Name { get; set; } = "";
        public string Address { get; set; } = "";
        public string EndDate { get; set; } = "";
        public string ProjectNumber { get; set; } = "";
    }

    public class ModelObjectSelector
    {
        private readonly ModelData data;

        internal ModelObjectSelector(ModelData data)
        {
            this.data = data;
        }

        public ModelObjectEnumerator GetAllObjects()
        {
            return new ModelObjectEnumerator(data.Objects.Select(x => x.CopyObject()));
        }

        /// <summary>
        /// Understands the filter the plug-in builds: object type IS_EQUAL a database type (PART:
        /// every part, GRID: every grid).
        /// </summary>
        public ModelObjectEnumerator GetObjectsByFilter(FilterExpression FilterExpression)
        {
            return new ModelObjectEnumerator(data.Objects.Where(x => FilterExpression.Matches(x)).Select(x => x.CopyObject()));
        }
    }

    public class ModelObjectEnumerator
    {
        private readonly List<ModelObject> items;
        private int index = -1;

        internal ModelObjectEnumerator(IEnumerable<ModelObject> items)
        {
            this.items = items.ToList();
        }

        /// <summary>Has no effect in the stand-in: copies are always returned.</summary>
        public bool SelectInstances { get; set; } = true;

        public ModelObject Current
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
        }

        public bool MoveNext()
        {
            if (index < items.Count)
                index++;
            return index < items.Count;
        }
    }

    /// <summary>
    /// A work plane: a coordinate system given in global coordinates. Geometry that the stand-in
    /// reports (solids, part coordinate systems, reference lines) is expressed in the current one.
    /// </summary>
    public class TransformationPlane
    {
        internal readonly Frame Frame;

        internal TransformationPlane()
        {
            Frame = Frame.Global;
        }

        public TransformationPlane(CoordinateSystem CoordinateSystem)
        {
            Frame = new Frame(CoordinateSystem.Origin, CoordinateSystem.AxisX, CoordinateSystem.AxisY);
        }
    }

    public class WorkPlaneHandler
    {
        private readonly ModelData data;

        internal WorkPlaneHandler(ModelData data)
        {
            this.data = data;
        }

        public TransformationPlane GetCurrentTransformationPlane()
        {
            return data.CurrentPlane;
        }

        public bool SetCurrentTransformationPlane(TransformationPlane TransformationPlane)
        {
            if (TransformationPlane == null)
                return false;
            data.CurrentPlane = TransformationPlane;
            return true;
        }
    }

    /// <summary>An orthonormal right-handed frame with conversions between it and global coordinates.</summary>
    internal sealed class Frame
    {
        internal static readonly Frame Global = new Frame(new Point(0, 0, 0), new Vector(1, 0, 0), new Vector(0, 1, 0));

        internal readonly Point Origin;
        internal readonly Vector X, Y, Z;

        internal Frame(Point origin, Vector axisX, Vector axisY)
        {
            Origin = new Point(origin.X, origin.Y, origin.Z);
            X = Unit(axisX);
            Vector z = Unit(Cross(X, axisY));
            Z = z;
            Y = Cross(Z, X);
        }

        internal Point ToLocal(Point p)
        {
            double dx = p.X - Origin.X, dy = p.Y - Origin.Y, dz = p.Z - Origin.Z;
            return new Point(dx * X.X + dy * X.Y + dz * X.Z, dx * Y.X + dy * Y.Y + dz * Y.Z, dx * Z.X + dy * Z.Y + dz * Z.Z);
        }

        internal Vector DirectionToLocal(Vector v)
        {
            return new Vector(Dot(v, X), Dot(v, Y), Dot(v, Z));
        }

        internal Point ToGlobal(double x, double y, double z)
        {
            return new Point(Origin.X + x * X.X + y * Y.X + z * Z.X,
                             Origin.Y + x * X.Y + y * Y.Y + z * Z.Y,
                             Origin.Z + x * X.Z + y * Y.Z + z * Z.Z);
        }

        internal static double Dot(Point a, Point b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        internal static Vector Cross(Point a, Point b)
        {
            return new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        internal static Vector Unit(Point v)
        {
            double l = System.Math.Sqrt(Dot(v, v));
            return l < 1e-12 ? new Vector(0, 0, 0) : new Vector(v.X / l, v.Y / l, v.Z / l);
        }
    }
}
