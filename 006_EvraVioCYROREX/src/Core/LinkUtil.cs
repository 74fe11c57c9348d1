using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core
{
    /// <summary>
    /// Lookups of Revit links and the elements inside them.
    /// </summary>
    public static class LinkUtil
    {
        /// <summary>
        ///     Returns an IEnumerable of ExternalFileReferences
        /// </summary>
        /// <return>A list of ExternalFileReferences</return>
        public static IEnumerable<ExternalFileReference> GetExternalFileReferences(Document _document)
        {
            // One reference per link type, not per placed instance.
            return new FilteredElementCollector(_document)
                .OfClass(typeof(RevitLinkType)).Select(x => x.GetExternalFileReference());
        }


        /// <summary>
        ///     Gets the open Documents that are linked into the given document
        /// </summary>
        /// <param name="doc"></param>
        /// <return>A list of Documents</return>
        public static IEnumerable<Document> GetLinkedDocuments(Document doc)
        {
            var externalFileReferences = GetExternalFileReferences(doc);
            var linkedFileNames =
                externalFileReferences.Select(x => ModelPathUtils.ConvertModelPathToUserVisiblePath(x.GetAbsolutePath()));

            // Only linked models that are loaded appear in Application.Documents; the paths are
            // compared exactly, case included.
            return doc.Application.Documents
                .Cast<Document>().Where(d => linkedFileNames.Any(fileName => d.PathName.Equals(fileName)));
        }

        /// <summary>
        ///     Gets an element in the linked document by its ID since ElementId is unique to a document
        ///     Document doc is the Document that holds the Link, can also use the other overload
        /// </summary>
        public static Element GetElementFromLinkElement(Document doc, Reference selection)
        {
            // Reference.ElementId is the link instance in the host; LinkedElementId is the element
            // inside the linked model.
            return GetElementFromLinkElement(doc, selection.ElementId, selection.LinkedElementId);
        }

        /// <summary>
        ///     Gets an element in the linked document by its ID since ElementId is unique to a document
        ///     Document doc is the Document that holds the Link
        /// </summary>
        public static Element GetElementFromLinkElement(Document doc, ElementId selection,
            ElementId linkInstanceElementId)
        {
            // Throws if selection is not a link instance or if the link is unloaded, since
            // GetLinkDocument then returns null.
            return (doc.GetElement(selection) as RevitLinkInstance).GetLinkDocument().GetElement(linkInstanceElementId);
        }


        /// <summary>
        /// Gets all the linked Revit models in a document.
        /// </summary>
        public static List<RevitLinkInstance> GetRvtLinkIntances(Document doc)
        {
            List<RevitLinkInstance> rvtLinkList = new List<RevitLinkInstance>();

            // The category also holds link types, so only instances are kept.
            foreach (var item in new FilteredElementCollector(doc)
                         .OfCategory(BuiltInCategory.OST_RvtLinks))
            {
                if (item is RevitLinkInstance)
                {
                    rvtLinkList.Add((RevitLinkInstance)item);
                }
            }
            return rvtLinkList;
        }
    }
}
