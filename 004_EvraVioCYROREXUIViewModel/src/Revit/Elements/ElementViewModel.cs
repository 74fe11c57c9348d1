using System.Collections.Generic;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// An element of a Revit model as the UI lists it: the model it comes from, its id, unique id
    /// and display name.
    /// </summary>
    public class ElementViewModel : BaseViewModel
    {
        /// <summary>
        /// Create new instance of <seealso cref="ElementViewModel"/>
        /// </summary>
        /// <param name="modelName">Title of the document that holds the element</param>
        /// <param name="elementId">ElementId of the element (-1 for entries that are not elements)</param>
        /// <param name="uniqueId">UniqueId of the element</param>
        /// <param name="elementName">Name shown for the element</param>
        /// <param name="isParameter">True when the entry stands for a parameter rather than an element</param>
        /// <param name="assemblyCategories">Category ids of the members of an assembly</param>
        public ElementViewModel(string modelName, int elementId, string uniqueId, string elementName, bool isParameter = false, List<int> assemblyCategories = null)
        {
            DocumentName = modelName;
            ElementId = elementId;
            UniqueId = uniqueId;
            ElementName = elementName;
            IsParameter = isParameter;
            AssemblyCategories = assemblyCategories;
        }

        /// <summary>
        /// Title of the document that holds the element.
        /// </summary>
        public string DocumentName { get; }

        public int ElementId { get; }

        public string UniqueId { get; }

        public string ElementName { get; }

        public bool IsParameter { get; }

        /// <summary>
        /// True for view templates of schedules.
        /// </summary>
        public bool IsScheduleViewTemplate { get; protected set; }

        /// <summary>
        /// Category ids of the elements inside an assembly; null for other elements.
        /// </summary>
        public List<int> AssemblyCategories { get; }

        /// <summary>
        /// Two entries are the same element when id and unique id match, so a rebuilt view model
        /// replaces the one it stands for.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ElementViewModel other && other.ElementId == ElementId && string.Equals(other.UniqueId, UniqueId);
        }

        public override int GetHashCode()
        {
            return ElementId.GetHashCode();
        }

        public override string ToString()
        {
            return ElementName;
        }
    }
}
