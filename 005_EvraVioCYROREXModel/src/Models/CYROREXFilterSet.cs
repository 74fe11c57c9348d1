/*
 * Groups CYROREXFilter rules under one category id with a TrueForAll flag; the list starts empty.
 */
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Models
{
    public class CYROREXFilterSet
    {
        public bool TrueForAll { get; set; }
        public int Category { get; set; }
        public List<CYROREXFilter> Filters { get; set; } = new();
    }
}
