using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class JtElementExtensionMethods
    {
        /// <summary>
        /// Return the curve associated with an element 
        /// having an LocationCurve.
        /// </summary>
        public static Curve GetCurve(this Element e)
        {
            // Only for elements with a LocationCurve; any other Location gives a
            // NullReferenceException.
            return (e.Location as LocationCurve).Curve;
        }
    }
}
