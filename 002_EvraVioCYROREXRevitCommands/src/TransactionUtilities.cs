/*
 * Provides extension methods that attach a fresh FailureHandler to a transaction, so failures
 * raised in it are preprocessed rather than shown modally.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands;
public static class TransactionUtilities
{
    public static Transaction SetFailureHandling(this Transaction transaction)
    {
        FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();

        FailureHandler failureHandler = new FailureHandler();

        
        failureHandlingOptions.SetFailuresPreprocessor(failureHandler);
        failureHandlingOptions.SetClearAfterRollback(true);
        failureHandlingOptions.SetForcedModalHandling(false);
        failureHandlingOptions.SetDelayedMiniWarnings(true);
        // The modified options are written back onto the transaction, which is then returned so
        // the call can be chained.
        transaction.SetFailureHandlingOptions(failureHandlingOptions);
        

        return transaction;
    }

    /// <summary>
    /// The same failure handling, for callers that start from the transaction's document.
    /// </summary>
    public static Transaction SetFailureHandling(this Document document, Transaction transaction)
    {
        // The document argument is not used.
        return transaction.SetFailureHandling();
    }
}
