/*
 * Collects the dimension data gathered for one view. Deconstruct lets callers write var (view,
 * data) = item and hands back the same list instance, so additions made through either name are
 * shared.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

public class ViewDimensionData
{
    public View View { get; set; }
    public List<DimensionElementData> DimensionData { get; set; }

    public ViewDimensionData(View view)
    {
        View = view;
        DimensionData = new List<DimensionElementData>();
    }

    public void Deconstruct(out View view, out List<DimensionElementData> dimensionData)
    {
        view = View;
        dimensionData = DimensionData;
    }

    public void AddDimensionData(DimensionElementData data)
    {
        DimensionData.Add(data);
    }
}
