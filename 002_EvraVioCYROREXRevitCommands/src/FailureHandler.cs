/*
 * Acts as a Revit failures preprocessor that deletes warnings and tries to resolve errors so that
 * a transaction can commit. The constructor resets the shared static ErrorMessage.
 * PreprocessFailures then overwrites that message and the instance ErrorSeverity for each failure
 * it reads, so afterwards they hold the last failure visited. TransactionUtilities attaches a new
 * instance to a transaction's failure handling options.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands;

public class FailureHandler : IFailuresPreprocessor
{
    /// <summary>
    /// Static, so all instances and callers share one value, and constructing any handler clears
    /// it.
    /// </summary>
    public static string? ErrorMessage { get; set; }
    public string? ErrorSeverity { get; set; }

    public FailureHandler()
    {
        FailureHandler.ErrorMessage = "";
        this.ErrorSeverity = "";
    }

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        // Warnings are deleted and skipped. The first non-warning failure handled without an
        // exception ends the loop by returning ProceedWithCommit. If every message is a warning or
        // throws, Continue is returned.
        foreach (FailureMessageAccessor item in failuresAccessor.GetFailureMessages())
        {
            item.GetFailureDefinitionId();

            try
            {
                FailureHandler.ErrorMessage = item.GetDescriptionText();
            }
            catch
            {
                FailureHandler.ErrorMessage = "";
            }

            try
            {
                FailureSeverity severity = item.GetSeverity();
                ErrorSeverity = severity.ToString();

                if (severity == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(item);
                    continue;
                }

                if (item.HasResolutions())
                {
                    // When DeleteElements is permitted, the failure is resolved with the
                    // resolution type already current on it.
                    if (failuresAccessor.IsFailureResolutionPermitted(item, FailureResolutionType.DeleteElements))
                    {
                        failuresAccessor.ResolveFailure(item);
                    }
                    else
                    {
                        // The candidates are the remaining resolution types in enum order, leaving
                        // out the current one, DeleteElements, Invalid and the value 100000.
                        var failureResolutionTypeArray =
                            ((FailureResolutionType[])Enum.GetValues(typeof(FailureResolutionType))).Where(f =>
                                f != item.GetCurrentResolutionType() && f != FailureResolutionType.DeleteElements &&
                                f != FailureResolutionType.Invalid && (int)f != 100000);
                        var flag = false;

                        foreach (var failureResolutionType in failureResolutionTypeArray)
                        {
                            try
                            {
                                item.SetCurrentResolutionType(failureResolutionType);
                                failuresAccessor.ResolveFailure(item);
                                flag = true;
                            }
                            catch
                            {
                                // If setting or resolving with this type throws, the next
                                // candidate type is tried.
                                continue;
                            }

                            // Stops at the first type that resolves without throwing.
                            if (flag)
                            {
                                break;
                            }
                        }
                    }
                }

                return FailureProcessingResult.ProceedWithCommit;
            }
            catch
            {
                continue;
            }
        }

        return FailureProcessingResult.Continue;
    }
}
