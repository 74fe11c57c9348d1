using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// Output of one planning pass: a plan for every request, skipped ones included, and the
    /// review entries raised while placing.
    /// </summary>
    public sealed class PlanResult
    {
        public List<PlannedAnnotation> Placements = new List<PlannedAnnotation>();
        public List<ReviewEntry> Review = new List<ReviewEntry>();
    }
}
