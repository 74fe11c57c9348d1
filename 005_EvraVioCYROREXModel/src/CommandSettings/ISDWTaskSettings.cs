namespace EvraVio.CYROREX.Model.CommandSettings
{
    /// <summary>
    /// Marker for the settings object a task carries; commands receive it and cast it to the
    /// concrete settings type they handle.
    /// </summary>
    public interface ISDWTaskSettings
    {
    }
}
