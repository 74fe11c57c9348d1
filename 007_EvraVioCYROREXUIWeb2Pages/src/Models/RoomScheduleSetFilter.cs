using System.Collections.Generic;
using EvraVio.CYROREX.Model.Models;

namespace EvraVio.CYROREX.UI.Web2.Models
{
    /// <summary>
    /// The filters read from a room schedule, sent to the panel as one object.
    /// </summary>
    public class RoomScheduleSetFilter
    {
        public List<RoomScheduleFilter> Filters { get; set; } = new List<RoomScheduleFilter>();
    }
}
