/*
 * A DimElement for walls whose constructors set ElementCurve through MoveLocLineToZzero on the
 * wrapped element. Both flags start false and StoredReference starts at its enum default.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
public class WallDimElement : DimElement
{
    public bool UseEdgeReference { get; set; }
    public WallLocationReference StoredReference { get; set; }
    public bool UseStoredReference { get; set; }

    public WallDimElement(Wall wall) : base(new ModelElement(wall))
    {
        ElementCurve = MoveLocLineToZzero(new ModelElement(wall));
    }

    public WallDimElement(ModelElement modelElement) : base(modelElement)
    {
        ElementCurve =  MoveLocLineToZzero(modelElement);
    }
}
