/*
 * Generic wrappers around FilteredElementCollector. OfClass<T> applies the class filter for T, and
 * OfType<T> applies that filter and then casts the results to T.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class JtFilteredElementCollectorExtensions
    {
        public static FilteredElementCollector OfClass<T>(
          this FilteredElementCollector collector)
          where T : Element
        {

            // The Type-based OfClass returns the collector itself, so the cast only changes the
            // static type.
            return collector.OfClass(typeof(T))
              as FilteredElementCollector;
        }

        public static IEnumerable<T> OfType<T>(
          this FilteredElementCollector collector)
          where T : Element
        {
            // Calling Enumerable.OfType explicitly prevents collector.OfType<T>() from binding
            // back to this extension and recursing.
            return Enumerable.OfType<T>(collector
              .OfClass<T>());
        }
    }
}
