/*
 * Wraps a Revit element together with the link instance it comes from; IsLinkedElement is true
 * only when a link instance is set, and the one-argument constructor leaves it null.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

public class ModelElement
{
    public Element Element { get; set; }
    public Autodesk.Revit.DB.RevitLinkInstance RevitLinkInstance { get; set; }
    public bool IsLinkedElement => RevitLinkInstance != null;

    public ModelElement(Autodesk.Revit.DB.RevitLinkInstance revitLinkInstance, Element element)
    {
        Element = element;
        RevitLinkInstance = revitLinkInstance;
    }

    public ModelElement(Element element)
    {
        Element = element;
    }
}
