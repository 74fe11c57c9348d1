/*
 * One filter rule: a category id, a parameter name, an evaluator and the input value kept as text.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.Models
{
    public class CYROREXFilter
    {
        public int CategoryId { get; set; }
        public string ParameterName { get; set; }
        public FilterEvaluator Evaluator { get; set; }
        public string Input { get; set; }
    }
}
