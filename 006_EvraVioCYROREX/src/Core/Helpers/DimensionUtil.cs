/*
 * Adds a dimension string to a view and collects every dimension type in a document.
 * CreateDimensionString opens and commits its own transaction only when the document is not
 * already modifiable.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class DimensionUtil
    {
        public static void CreateDimensionString(View view, Line dimLine, ReferenceArray references)
        {
            var document = view.Document;
            // When the caller already has a transaction open, the document is modifiable, so the
            // dimension is added to that transaction and no nested one is started.
            bool ownsTransaction = !document.IsModifiable;
            using (Transaction tx = new Transaction(document, "Adding Dimensions"))
            {
                if (ownsTransaction) tx.Start();
                document.Create.NewDimension(view, dimLine, references);
                if (ownsTransaction) tx.Commit();
            }
        }
        
        public static IList<DimensionType> GetAllDimensionTypes(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(DimensionType))
                .WhereElementIsElementType()
                .ToElements()
                .Cast<DimensionType>()
                .ToList();
        }
    }
}
