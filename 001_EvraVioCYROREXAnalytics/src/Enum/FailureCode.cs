namespace EvraVio.CYROREX.Analytics.Enum
{
    /// <summary>
    /// The kind of failure an error event reports, written before its message.
    /// </summary>
    public enum FailureCode
    {
        GeneralError
    }
}
