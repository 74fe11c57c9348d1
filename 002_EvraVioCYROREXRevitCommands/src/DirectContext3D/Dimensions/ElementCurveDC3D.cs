using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.DirectContext3D.Dimensions
{
    /// <summary>
    /// An element and the curve that stands for it when a drawn line is tested against it.
    /// </summary>
    public class ElementCurveDC3D
    {
        public Element Element { get; set; }

        public Curve ElementCurve { get; set; }

        public ElementCurveDC3D(Element element, Curve elementCurve)
        {
            Element = element;
            ElementCurve = elementCurve;
        }
    }
}
