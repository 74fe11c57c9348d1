/*
 * Pairs the unique ids of input elements with those of output elements.
 */
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Models
{
    public class CYROREXElementUnit
    {
        public List<string> InputUniqueIds { get; set; } = new();
        public List<string> OutputUniqueIds { get; set; } = new();
    }
}
