namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// Where a request ended up: its text box, and its leader from the anchor through the elbow to
    /// the landing on the box. A straight leader has the elbow equal to the landing.
    /// </summary>
    public sealed class PlannedAnnotation
    {
        public AnnotationRequest Request;
        public Rect2D TagRect;
        public bool HasLeader;
        public bool LeaderStraight;
        public Point2D LeaderElbow;
        public Point2D LeaderLanding;
        public PlacementOutcome Outcome;
        /// <summary>Why a plan is best-effort or skipped; empty otherwise.</summary>
        public string Note = "";
    }
}
