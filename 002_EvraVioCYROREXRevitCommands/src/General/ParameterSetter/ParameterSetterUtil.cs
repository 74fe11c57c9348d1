/*
 * Writes a text value into a named parameter of a Revit view, turning the text into whatever the
 * parameter stores and reporting its own checks through errorMessage rather than exceptions.
 * SetParameter first rejects a null view, an unknown name, a parameter id in a fixed block list,
 * empty input and read-only parameters, then branches on StorageType. Scale parameters go through
 * FindViewScaleInteger, which turns an imperial or ratio scale label into Revit's integer scale.
 * Parameter.Set on a document needs an open transaction, which this class does not start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Model.Exceptions;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.General.ParameterSetter
{
    public class ParameterSetterUtil
    {
        /// <summary>
        /// Integer ids of parameters this utility refuses to write, compared against
        /// GetElementIdInteger of the looked-up parameter's id before any input or storage type
        /// checks.
        /// </summary>
        static List<int> listOfSettingsParameterInTheUI = new List<int>
        {
            -1007401, -1007400, -1002051, -1002052, -1002050, -1005176, -1005112, -1012202
        };

        /// <summary>
        /// Returns true only when Parameter.Set reports success. When Set itself returns false in
        /// the scale, detail level, yes/no, double or string paths, errorMessage stays empty.
        /// </summary>
        public static bool SetParameter(Autodesk.Revit.DB.View view, string parameterName, string input, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (view == null)
            {
                errorMessage = "View is invalid.";
                return false; // Handle the case where view is null
            }

            // LookupParameter matches by name and returns null when no parameter matches, which is
            // reported below.
            Parameter parameter = (view as Element).LookupParameter(parameterName);
            if (parameter == null)
            {
                errorMessage = "Parameter is invalid.";
                return false;
            }

            // The block list is checked before the input, so a listed parameter reports this
            // message even when the input is empty.
            bool isParameterInTheList = listOfSettingsParameterInTheUI.Contains(FamilyElementUtil.GetElementIdInteger(parameter.Id));
            if (isParameterInTheList)
            {
                // Display the description
                errorMessage = parameterName + " cannot be set. Use the setting displayed in the UI instead.";
                return false;
            }

            // Empty input is rejected for every storage type, so this method cannot clear a string
            // parameter.
            if (input == null || input.Equals(""))
            {
                errorMessage = "Parameter input is empty or null.";
                return false;
            }

            if (parameter.IsReadOnly)
            {
                errorMessage = "Parameter is read-only";
                return false;
            }

            bool status = false;

            //We sort cases by StorageType

            switch (parameter.StorageType)
            {
                case (StorageType.None):
                    errorMessage = "StorageType is none.";
                    return false;
                // Integer parameters split three ways by id: the two ids treated as scale take a
                // parsed scale label, the detail level id takes a level name, and everything else
                // is treated as a yes/no flag.
                case (StorageType.Integer):
                    // Logic for Integer

                    if (FamilyElementUtil.GetElementIdInteger(parameter.Id).Equals(-1005151) ||
                        FamilyElementUtil.GetElementIdInteger(parameter.Id).Equals(-1005152))
                    {
                        // Scale Parameter
                        int scaleInt = FindViewScaleInteger(input);
                        // -1 is the value FindViewScaleInteger returns for a label it does not
                        // recognize.
                        if (scaleInt != -1)
                        {
                            return parameter.Set(scaleInt);
                        }
                        else
                        {
                            errorMessage = "View Scale could not be found.";
                            return false;
                        }
                    }
                    else if (FamilyElementUtil.GetElementIdInteger(parameter.Id).Equals(-1011002))
                    {
                        // Detail Level Parameter
                        int detailLevelInt = 3;
                        // Matching is exact and case-sensitive; any text other than Coarse or
                        // Medium, including a misspelling, sets Fine.
                        if (input.Equals("Coarse"))
                            detailLevelInt = (int)ViewDetailLevel.Coarse;
                        else if (input.Equals("Medium"))
                            detailLevelInt = (int)ViewDetailLevel.Medium;
                        else
                            detailLevelInt = (int)ViewDetailLevel.Fine;
                        return parameter.Set(detailLevelInt);
                    }

                    // Comparison is case-insensitive through ToUpper, so yes, Yes and YES all
                    // pass; YES writes 1 and NO writes 0.
                    if (!input.ToUpper().Equals("NO") && !input.ToUpper().Equals("YES"))
                    {
                        errorMessage = "Parameter value is not either YES or NO.";
                        return false;
                    }

                    int inputInt = input.ToUpper().Equals("NO") ? 0 : 1;
                    return parameter.Set(inputInt);
                case (StorageType.Double):
                    // Logic for Double
                    double inputDouble = Convert.ToDouble(input);
                    return parameter.Set(inputDouble);
                case (StorageType.String):
                     //Logic for String
                    if (input == null)
                        return false;
                    return parameter.Set(input);
                // Element-id parameters need a target element found by name; only the parameter
                // literally named Sheet Collection and the view's phase parameter are handled, and
                // any other id parameter returns false.
                case (StorageType.ElementId):
                    // Special Handling for "Sheet Collection"
                    if (parameterName == "Sheet Collection")
                    {
                        try
                        {
                            var doc = view.Document;

                            // Find the sheet collection
                            var collectors = new FilteredElementCollector(doc)
                                .OfClass(typeof(SheetCollection));
                            SheetCollection targetCollection = null;

                            // Names are compared ignoring case, and the first collection in
                            // collector order wins if two share a name.
                            foreach (SheetCollection collection in collectors.OfType<SheetCollection>())
                            {
                                if (collection.Name.Equals(input, StringComparison.OrdinalIgnoreCase))
                                {
                                    targetCollection = collection;
                                    break;
                                }
                            }

                            if (targetCollection == null)
                            {
                                errorMessage = $"Sheet Collection '{input}' not found in the document.";
                                return false;
                            }

                            // Set parameter using SheetCollection ID
                            status = parameter.Set(targetCollection.Id);

                            // A false from Set falls through to the break and the final return of
                            // status.
                            if (!status)
                                errorMessage = "Failed to set Sheet Collection parameter.";

                        }
                        catch (Exception ex)
                        {
                            errorMessage = $"Error setting Sheet Collection: {ex.Message}";
                            return false;
                        }
                    }
                    // Special handling for the view's Phase parameter
                    else if (parameter.Definition is InternalDefinition definition && 
                            definition.BuiltInParameter == BuiltInParameter.VIEW_PHASE)
                    {
                        try
                        {
                            var doc = view.Document;

                            // Find the phase by name
                            var phases = new FilteredElementCollector(doc)
                                .OfClass(typeof(Phase));
                            // FirstOrDefault takes the first phase in collector order whose name
                            // matches ignoring case; null means no phase matched.
                            Phase targetPhase = phases
                                .OfType<Phase>()
                                .FirstOrDefault(p => p.Name.Equals(input, StringComparison.OrdinalIgnoreCase));

                            if (targetPhase == null)
                            {
                                errorMessage = $"Phase '{input}' not found in the document.";
                                return false;
                            }

                            // Set parameter using Phase ID
                            status = parameter.Set(targetPhase.Id);

                            if (!status)
                                errorMessage = "Failed to set Phase parameter.";

                        }
                        catch (Exception ex)
                        {
                            errorMessage = $"Error setting Phase: {ex.Message}";
                            return false;
                        }
                    }
                    else
                    {
                        // Parameter Set Method doesn't do ElementIDs
                        errorMessage = "StorageType is elementId.";
                        return status;
                    }
                    // Both special branches reach here only after a successful lookup; status
                    // carries the result of Set to the return below.
                    break;
                    

                default:
                    return false;
            }
            return status;
        }

        // Converts a view scale label to the view scale integer
        private static int FindViewScaleInteger(string input)
        {
            // The three replacements run in order: first quote plus equals, then quote plus space,
            // then any quote left, so the label  1/4" = 1'-0"  with its leading space becomes  1/4
            // 1'-0 .
            input = input.Replace("\" =", ""); // revit does "1/4" =
            input = input.Replace("\" ", ""); // bim 360 sheet manager does 1/4 "
            input = input.Replace("\"", ""); // some views don't have the =    

            // Keys keep a leading space, so only labels that still start with a space match here.
            // Each value is the second term in inches over the first: 1/4 inch to 1'-0 gives 12 /
            // 0.25 = 48, and 1 inch to 10'-0 gives 120.
            switch (input)
            {
                case (" 12 1'-0"):
                    return 1;
                case (" 6 1'-0"):
                    return 2;
                case (" 3 1'-0"):
                    return 4;
                case (" 1 1/2 1'-0"):
                    return 8;
                case (" 1 1'-0"):
                    return 12;
                case (" 3/4 1'-0"):
                    return 16;
                case (" 1/2 1'-0"):
                    return 24;
                case (" 3/8 1'-0"):
                    return 32;
                case (" 1/4 1'-0"):
                    return 48;
                case (" 3/16 1'-0"):
                    return 64;
                case (" 1/8 1'-0"):
                    return 96;
                case (" 1 10'-0"):
                    return 120;
                case (" 3/32 1'-0"):
                    return 128;
                case (" 1/16 1'-0"):
                    return 192;
                case (" 1 20'-0"):
                    return 240;
                case (" 3/64 1'-0"):
                    return 256;
                case (" 1 30'-0"):
                    return 360;
                case (" 1/32 1'-0"):
                    return 384;
                case (" 1 40'-0"):
                    return 480;
                case (" 1 50'-0"):
                    return 600;
                case (" 1/64 1'-0"):
                    return 768;
            }

            // Ratio labels such as  1 : 100  fall through to here; removing  1 :  leaves 100,
            // which Convert.ToInt32 parses. Leftover non-digit text makes Convert.ToInt32 throw
            // instead of returning -1.
            if (input.Contains(" 1 : "))
            {
                return Convert.ToInt32(input.Replace(" 1 : ", ""));
            }
            // -1 tells SetParameter that the label was not recognized.
            return -1;
        }
    }
}
