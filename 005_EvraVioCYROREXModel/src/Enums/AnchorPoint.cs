namespace EvraVio.CYROREX.Model.Enums
{
    /// <summary>
    /// The point of a zone or view box that views are placed from: three rows of three, top to bottom, left to right.
    /// </summary>
    public enum AnchorPoint
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
