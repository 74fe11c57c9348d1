// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public sealed class AnalysisPlaceholder { }
}
