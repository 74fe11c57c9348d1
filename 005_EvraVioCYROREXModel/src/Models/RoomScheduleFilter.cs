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

        public CYROREXFilter Evaluator { get; set; }

        [JsonConstructor]
        public RoomScheduleFilter()
        {
        }

        public RoomScheduleFilter(string parameterName, string value, bool isReadOnly, CYROREXFilter evaluator)
        {
            ParameterName = parameterName;
            Value = value;
            IsReadOnly = isReadOnly;
            Evaluator = evaluator;
        }
    }
}
