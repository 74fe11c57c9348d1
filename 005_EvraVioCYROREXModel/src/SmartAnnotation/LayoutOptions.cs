namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// Tuning for the placement planners. Lengths are paper-space millimetres.
    /// </summary>
    public sealed class LayoutOptions
    {
        /// <summary>Gap between an anchor and the nearest edge of its tag on the first ring.</summary>
        public double StandoffMm = 5.0;
        /// <summary>Vertical gap between rows of a stack.</summary>
        public double StackSpacingMm = 2.0;
        /// <summary>Anchors closer than this join the same cluster.</summary>
        public double CongestionWindowMm = 15.0;
        /// <summary>Smallest cluster laid out as a stack instead of single tags.</summary>
        public int CongestionThreshold = 3;
        /// <summary>0 left, 1 top, 2 right, 3 bottom (the order of StackSidePreference).</summary>
        public int PreferredSide;
        /// <summary>Carried from the settings; the planners here do not read it.</summary>
        public bool HighQuality;
        /// <summary>Largest number of tags in one stack; bigger clusters are split.</summary>
        public int MaxStackSize = 6;
        /// <summary>Longest leader, anchor to elbow, of a single tag.</summary>
        public double MaxLeaderMm = 40.0;
        /// <summary>Length of the horizontal shoulder a bent leader needs beside its tag.</summary>
        public double LeaderLandingMm = 2.0;
        /// <summary>Farthest standoff the ring search tries (also capped by MaxLeaderMm).</summary>
        public double MaxSearchRadiusMm = 40.0;
        /// <summary>Longest straight leader from an anchor to its row in a stack.</summary>
        public double MaxStackLeaderMm = 60.0;
    }
}
