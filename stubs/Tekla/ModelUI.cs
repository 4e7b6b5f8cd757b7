// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code. There is no drawn model view here: selection and view actions are only
// recorded, in public static places that a test can read, and the one plain view keeps its work area.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Structures.Model.UI
{
    public class ModelObjectSelector
    {
        public ModelObjectSelector() { }

        /// <summary>The objects of the last Select call (empty before any call).</summary>
        public static IList<ModelObject> LastSelection { get; private set; } = new List<ModelObject>();

        /// <summary>Records the objects as the user's selection in the (absent) model view.</summary>
        public bool Select(ArrayList ModelObjects)
        {
            LastSelection = (ModelObjects ?? new ArrayList()).OfType<ModelObject>().ToList();
            return true;
        }
    }

    /// <summary>The model's one view: a work area and nothing drawn.</summary>
    public class View
    {
        public Geometry3d.AABB WorkArea { get; set; } = new Geometry3d.AABB(new Geometry3d.Point(), new Geometry3d.Point());

        public bool Modify()
        {
            return true;
        }
    }

    public class ModelViewEnumerator
    {
        private readonly IEnumerator<View> views;

        internal ModelViewEnumerator(IEnumerable<View> views)
        {
            this.views = views.GetEnumerator();
        }

        public View Current => views.Current;

        public bool MoveNext()
        {
            return views.MoveNext();
        }
    }

    public static class ViewHandler
    {
        /// <summary>The views of the open model (one; a new one when another model is opened).</summary>
        public static ModelViewEnumerator GetAllViews()
        {
            return new ModelViewEnumerator(ModelData.Current.Views);
        }
    }
}

namespace Tekla.Structures.Geometry3d
{
    /// <summary>An axis-aligned box.</summary>
    public class AABB
    {
        public AABB(Point MinPoint, Point MaxPoint)
        {
            this.MinPoint = MinPoint;
            this.MaxPoint = MaxPoint;
        }

        public Point MinPoint { get; set; }
        public Point MaxPoint { get; set; }
    }
}

namespace Tekla.Structures.ModelInternal
{
    public static class Operation
    {
        /// <summary>Every dotStartAction call so far, as (action, parameters), oldest first.</summary>
        public static List<KeyValuePair<string, string>> StartedActions { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>Records the action; the stand-in has no view to act on.</summary>
        public static bool dotStartAction(string action, string parameters)
        {
            StartedActions.Add(new KeyValuePair<string, string>(action, parameters));
            return true;
        }
    }
}
