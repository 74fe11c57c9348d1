/*
 * Settings for creating assembly schedules. Each entry picks a category id, view template, view
 * family type and naming scheme, and the set holds a list of entries that starts empty.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Settings.NamingScheme;

namespace EvraVio.CYROREX.Model.Models
{
    public class CYROREXAssemblySchedule
    {
        public int CategoryId { get; set; }
        public string ViewTemplate { get; set; }
        public string ViewFamilyType { get; set; }
        public NamingScheme ViewNaming { get; set; }
    }

    public class CYROREXAssemblyScheduleSet
    {
        public List<CYROREXAssemblySchedule> CYROREXAssemblySchedules { get; set; } = new();
    }
}
