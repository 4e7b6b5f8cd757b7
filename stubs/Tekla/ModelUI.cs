// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code. There is no model view here: selection and view actions are only recorded,
// in public static places that a test can read.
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
