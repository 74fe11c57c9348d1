namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// One issue for the user to look at after a run, tied to an element by its key.
    /// </summary>
    public sealed class ReviewEntry
    {
        public ReviewEntry(string elementKey, ReviewIssueKind kind, string message)
        {
            ElementKey = elementKey ?? "";
            Kind = kind;
            Message = message ?? "";
        }

        /// <summary>Key of the element concerned; empty when the issue is not about one element.</summary>
        public string ElementKey { get; }
        public ReviewIssueKind Kind { get; }
        public string Message { get; }
    }
}
