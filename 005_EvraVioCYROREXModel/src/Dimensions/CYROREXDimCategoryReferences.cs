namespace EvraVio.CYROREX.Model.Dimensions
{
    /// <summary>
    /// Reference kinds saved in DimensionCategorySetting.ReferencesSelectedIndexes for walls and
    /// framing elements (doors, windows). The numbers follow the wall location reference
    /// (centerline 0) and the family instance reference types (left 0, center left/right 1,
    /// front 3), which is how the commands read them back.
    /// </summary>
    public enum CYROREXDimCategoryReferences
    {
        Wall_Centerline_Reference = 0,
        Framing_Element_Side_Reference = 0,
        Framing_Element_Centerline_Reference = 1,
        Framing_Element_Face_Reference = 3,
    }
}
