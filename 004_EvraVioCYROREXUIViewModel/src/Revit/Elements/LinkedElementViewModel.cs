namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// An element of a linked model; its unique id is "uniqueId@linkedModelTitle".
    /// </summary>
    public class LinkedElementViewModel : ElementViewModel
    {
        public LinkedElementViewModel(string modelName, int elementId, string name, string uniqueId, string linkedModelTitle)
            : base(modelName, elementId, uniqueId, name, false, null)
        {
            LinkedModelTitle = linkedModelTitle;
        }

        /// <summary>
        /// Title of the link as the host model names it.
        /// </summary>
        public string LinkedModelTitle { get; }
    }
}
