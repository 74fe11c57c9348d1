namespace EvraVio.CYROREX.Model.Enums
{
    /// <summary>
    /// The host's built-in categories that the model names, with the host's category ids.
    /// </summary>
    public enum CYROREXBuiltInCategory
    {
        OST_Walls = -2000011,
        OST_Levels = -2000240,
        OST_LightingFixtures = -2001120,
        OST_MechanicalEquipment = -2001140,
        OST_PlumbingFixtures = -2001160,
        OST_PipeCurves = -2008044,
        OST_FabricationPipework = -2008208,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Grids = -2000220,
        OST_Assemblies = -2000267,
        OST_Views = -2000279
    }
}
