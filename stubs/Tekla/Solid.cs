// Stand-in for Tekla Structures, written from this plug-in's calls (TeklaApiDLL); not the Tekla product.
// Tekla.Structures.Solid: faces, loops and vertices of a part's solid, built from point lists
// (Tekla.Structures.Model.Solid builds them from a part's geometry).
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Solid
{
    /// <summary>A face: its loops, the first one the outer boundary, the rest holes.</summary>
    public class Face
    {
        private readonly List<Loop> loops;

        public Face(IEnumerable<Loop> loops) { this.loops = loops.ToList(); }

        /// <summary>One loop per point list.</summary>
        public Face(IEnumerable<IEnumerable<Point>> loops) : this(loops.Select(l => new Loop(l))) { }

        public LoopEnumerator GetLoopEnumerator() => new LoopEnumerator(loops);
    }

    /// <summary>A closed loop of vertices, in order.</summary>
    public class Loop
    {
        private readonly List<Point> vertices;

        public Loop(IEnumerable<Point> vertices) { this.vertices = vertices.Select(p => new Point(p)).ToList(); }

        public VertexEnumerator GetVertexEnumerator() => new VertexEnumerator(vertices);
    }

    /// <summary>Shared list walk: MoveNext first, then Current.</summary>
    public abstract class ListEnumerator<T> where T : class
    {
        private readonly List<T> items;
        private int index = -1;

        protected ListEnumerator(IEnumerable<T> items) { this.items = items.ToList(); }

        public T Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext() => ++index < items.Count;
    }

    public class FaceEnumerator : ListEnumerator<Face>
    {
        public FaceEnumerator(IEnumerable<Face> faces) : base(faces) { }

        /// <summary>Faces from lists of loops, each loop a list of points.</summary>
        public FaceEnumerator(IEnumerable<List<List<Point>>> faces) : base(faces.Select(f => new Face(f))) { }
    }

    public class LoopEnumerator : ListEnumerator<Loop>
    {
        public LoopEnumerator(IEnumerable<Loop> loops) : base(loops) { }
    }

    public class VertexEnumerator : ListEnumerator<Point>
    {
        public VertexEnumerator(IEnumerable<Point> vertices) : base(vertices) { }
    }
}
