/*
 * Configures a transaction's failure handling to use ErrorHandler, clear failures after rollback,
 * avoid forced modal handling and delay mini warnings, and returns the same transaction for
 * chaining.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Extensions
{
    public static class TransactionUtilities
    {
        public static Transaction SetErrorHandling(this Transaction transaction)
        {
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            // Each call creates its own handler, so each transaction records its own last message.
            var errorHandler = new ErrorHandler();
            failureHandlingOptions.SetFailuresPreprocessor(errorHandler);
            failureHandlingOptions.SetClearAfterRollback(true);
            failureHandlingOptions.SetForcedModalHandling(false);
            failureHandlingOptions.SetDelayedMiniWarnings(true);

            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            return transaction;
        }
    }
}
