// Stand-in for Tekla Structures, written from this plug-in's calls (TeklaApiDLL); not the Tekla product.
// The plug-in names these namespaces only in `using` lines (MaterialRecognitionForm.cs, MaterialData.cs,
// MaterialRecognition.cs, ProfileParamsHSQA.cs, WorkflowResults.cs, RegionElementImport.cs) and uses
// no type from them; a namespace exists for C# only if it holds a type, hence one placeholder each.

namespace Tekla.Structures.Dialog
{
    internal static class NamespacePlaceholder { }
}

namespace Tekla.Structures.Dialog.UIControls
{
    internal static class NamespacePlaceholder { }
}

namespace Tekla.Structures.Plugins
{
    internal static class NamespacePlaceholder { }
}

namespace Tekla.Structures.Model.Operations
{
    internal static class NamespacePlaceholder { }
}
