// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
namespace Autodesk.Revit.DB
{
    /// <summary>A named collection that sheets can belong to (a sheet's "Sheet Collection" parameter holds its id).</summary>
    public class SheetCollection : Element
    {
        public static SheetCollection Create(Document document, string name)
        {
            var collection = new SheetCollection();
            document.AddNew(collection);
            collection.Name = name;
            return collection;
        }
    }
}
