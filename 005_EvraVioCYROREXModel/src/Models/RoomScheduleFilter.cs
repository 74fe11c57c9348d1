using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Models
{
    /// <summary>
    /// One filter of a room schedule: the filtered parameter, the value it is compared with, and
    /// the filter that says which room parameter it reads.
    /// </summary>
    [JsonObject]
    public class RoomScheduleFilter
    {
        public string ParameterName { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The value is taken from the schedule as it stands and is not edited per room.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The schedule filter's comparison, as the schedule names it (e.g. Equal).
        /// </summary>
        public string Evaluator { get; set; }

        public CYROREXFilter Filter { get; set; }

        [JsonConstructor]
        public RoomScheduleFilter()
        {
        }

        public RoomScheduleFilter(string parameterName, string value, bool isReadOnly, CYROREXFilter filter)
        {
            ParameterName = parameterName;
            Value = value;
            IsReadOnly = isReadOnly;
            Filter = filter;
        }
    }
}
