namespace EvraVio.CYROREX.Analytics
{
    /// <summary>
    /// One named value sent with an analytics event.
    /// </summary>
    public class AnalyticsEventParam
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public AnalyticsEventParam(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
