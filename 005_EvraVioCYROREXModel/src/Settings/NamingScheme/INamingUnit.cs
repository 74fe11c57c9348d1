namespace EvraVio.CYROREX.Model.Settings.NamingScheme
{
    /// <summary>
    /// One part of a naming scheme: a parameter value read from an element, or user text
    /// (free text or a separator). Stored JSON is read back through NamingUnitJsonConverter.
    /// </summary>
    public interface INamingUnit
    {
    }
}
