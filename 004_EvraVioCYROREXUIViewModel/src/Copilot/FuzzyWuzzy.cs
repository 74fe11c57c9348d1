/*
 * Declares a contract for string-similarity scorers that return integer scores with optional
 * preprocessing, and an enumeration of edit operation kinds.
 */
namespace EvraVio.CYROREX.UI.ViewModel.Copilot
{
    public interface IRatioScorer
    {
        int Score(string input1, string input2);

        int Score(string input1, string input2, PreprocessMode preprocessMode);
    }

    public enum PreprocessMode
    {
        Full,
        None
    }

    public enum EditType
    {
        DELETE,
        EQUAL,
        INSERT,
        REPLACE,
        KEEP
    }
}
