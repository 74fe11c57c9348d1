using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    //http://thebuildingcoder.typepad.com/blog/2015/11/an-alternative-visibility-algorithm.html
    public static class JtBuiltInCategoryExtensionMethods
    {
        /// <summary>
        /// Return a human readable string representation 
        /// for a specific BuiltInCategory, e.g.
        /// BuiltInCategory.OST_Roofs => roof
        /// </summary>
        public static string Description( 
          this BuiltInCategory bic)
        {
            // Drops the four-character prefix and the final plural letter: OST_Roofs gives roofs,
            // then roof. Names under five characters throw.
            string s = bic
              .ToString().ToLower()
              .Substring(4);

            return s.Substring(0, s.Length - 1);
        }
    }
}
