/*
 * A level element that also carries its project elevation; the base gets no assembly categories
 * and is not marked as a parameter.
 */
namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A level with its project elevation.
    /// </summary>
    public class LevelViewModel : ElementViewModel
    {
        public LevelViewModel(string modelName, int elementId, string name, double projectElevation, string uniqueId)
            : base(modelName, elementId, uniqueId, name, false, null)
        {
            ProjectElevation = projectElevation;
        }

        public double ProjectElevation { get; }
    }
}
