namespace EvraVio.CYROREX.Revit.Commands.Dimensions.ModelBeingDimensioned.Dimensions
{
    /// <summary>
    /// Index of a wall's line reference in its stable representation "UniqueId:-9999:index".
    /// </summary>
    public enum WallSurfaceTypes
    {
        WallReferenceLine = 1,
        WallCoreCenterLine = 2
    }
}
