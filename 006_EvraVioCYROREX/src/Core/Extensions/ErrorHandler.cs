/*
 * A Revit failures preprocessor that visits the failure messages of a transaction. For each
 * message it records the description and severity. It deletes warnings. For an error it tries to
 * resolve it, first when MoveElements is a permitted resolution and otherwise by trying other
 * resolution types in turn. The first error reached decides the result: commit if it was resolved,
 * roll back if not. When every message is a warning, processing continues. Exceptions thrown while
 * reading or resolving a message are swallowed.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace EvraVio.CYROREX.Core.Extensions
{
    public class ErrorHandler : IFailuresPreprocessor
    {
        /// <summary>
        /// These hold the text of the last message visited and are reset to empty when reading the
        /// description fails.
        /// </summary>
        public string ErrorMessage { get; set; }
        public string ErrorSeverity { get; set; }

        public ErrorHandler()
        {
            ErrorMessage = "";
            ErrorSeverity = "";
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // The loop returns at the first non-warning message, so later messages in the same
            // batch are not visited.
            foreach (var failureMessageAccessor in failuresAccessor.GetFailureMessages())
            {
                try
                {
                    this.ErrorMessage = failureMessageAccessor.GetDescriptionText();
                }
                catch
                {
                    this.ErrorMessage = "";
                }

                try
                {
                    FailureSeverity failureSeverity = failureMessageAccessor.GetSeverity();
                    this.ErrorSeverity = failureSeverity.ToString();
                    if (failureSeverity == FailureSeverity.Warning)
                    {
                        failuresAccessor.DeleteWarning(failureMessageAccessor);
                    }
                    else
                    {

                        // An error that is not resolved rolls the transaction back.
                        bool resolved = false;
                        if (failureMessageAccessor.HasResolutions())
                        {
                            // When MoveElements is permitted, ResolveFailure runs with whatever
                            // resolution type is current on the message.
                            if (failuresAccessor.IsFailureResolutionPermitted(failureMessageAccessor, FailureResolutionType.MoveElements))
                            {
                                failuresAccessor.ResolveFailure(failureMessageAccessor);
                                resolved = true;
                            }
                            else
                            {
                                // The candidates are every resolution type except the current one,
                                // MoveElements, Default and Fix, tried in enum order.
                                var resolutionTypes = Enum.GetValues(typeof(FailureResolutionType)).Cast<FailureResolutionType>()
                                                            .Where(f => f != failureMessageAccessor.GetCurrentResolutionType()
                                                                && f != FailureResolutionType.MoveElements && f != FailureResolutionType.Default && f != FailureResolutionType.Fix);

                                bool success = false;

                                foreach (var resolutionType in resolutionTypes)
                                {
                                    try
                                    {
                                        // A resolution type the failure does not accept throws
                                        // here, and the empty catch moves on to the next
                                        // candidate.
                                        failureMessageAccessor.SetCurrentResolutionType(resolutionType);
                                        failuresAccessor.ResolveFailure(failureMessageAccessor);
                                        success = true;
                                        resolved = true;
                                    }
                                    catch
                                    {
                                        ;
                                    }

                                    if (success == true)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // An error with no resolutions, or with no candidate that succeeded, rolls
                        // the whole transaction back.
                        return resolved ? FailureProcessingResult.ProceedWithCommit : FailureProcessingResult.ProceedWithRollBack;
                    }
                }
                catch
                {
                    // A failure here leaves the message untouched, and the loop goes on to the
                    // next one.
                    ;
                }
            }
            // This point is reached only when no message took the error branch without throwing,
            // for example a batch of warnings only.
            return FailureProcessingResult.Continue;
        }
    }
}
