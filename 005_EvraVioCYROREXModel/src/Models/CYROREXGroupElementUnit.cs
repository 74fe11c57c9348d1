using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Models
{
    /// <summary>
    /// Element units gathered under one category name.
    /// </summary>
    public class CYROREXGroupElementUnit
    {
        public string CategoryName { get; set; }
        public List<CYROREXElementUnit> ElementUnits { get; set; } = new();
    }

    /// <summary>
    /// A special class for dimension groups, each group contains all the categories element ids within
    /// </summary>
    public class CYROREXGroupElementUnits
    {
        public string GroupName { get; set; }
        public List<CYROREXGroupElementUnit> DimensionGroups { get; set; } = new();
    }
}
