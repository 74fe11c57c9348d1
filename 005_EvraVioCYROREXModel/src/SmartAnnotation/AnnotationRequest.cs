namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// One annotation to be placed: what it says, what it points at and how big its text box is.
    /// Sizes and the anchor are paper-space millimetres.
    /// </summary>
    public sealed class AnnotationRequest
    {
        /// <summary>Unique key of this annotation, e.g. element id plus ":run0".</summary>
        public string Key = "";
        /// <summary>Key of the element the annotation belongs to; used in review entries.</summary>
        public string ElementKey = "";
        public AnnotationPriority Priority;
        /// <summary>Point on the element the leader starts from, or the box centre when fixed.</summary>
        public Point2D Anchor;
        public double WidthMm;
        public double HeightMm;
        public string Text = "";
        /// <summary>When true the box must sit centred on the anchor with no leader.</summary>
        public bool FixedPosition;
        /// <summary>Text rotation for the created annotation; placement itself is axis-aligned.</summary>
        public double RotationRadians;
    }
}
