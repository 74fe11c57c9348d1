namespace EvraVio.CYROREX.Revit.Convert.UI
{
    /// <summary>
    /// Whether the elements of a model change were added or modified.
    /// </summary>
    public enum AddMod
    {
        Add,
        Mod
    }
}
