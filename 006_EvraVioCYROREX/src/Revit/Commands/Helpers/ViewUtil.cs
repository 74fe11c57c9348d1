/*
 * Helpers for Revit views and schedules. They build unique, sanitized view names with a " Copy -
 * N" suffix and strip that suffix again. They also find view family type ids by family name or by
 * view type, pick a usable 3D view, and rotate a view's crop box about its centre. Other helpers
 * choose the dominant edge angle of a crop loop and read or write schedule fields and filter
 * values. GetUniqueViewName depends on SanitizeViewName; the remaining methods stand alone.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static EvraVio.CYROREX.Core.Helpers.Math.Math;

namespace EvraVio.CYROREX.Revit.Commands.Helpers
{
    public static class ViewUtil
    {
        /// <summary>
        /// Sanitizes the name, then loops for as long as the candidate is in existingNames. A
        /// candidate that ends in " Copy - " followed by digits is passed to
        /// StringUtil.IncrementAlphanumString. Any other candidate gets " Copy - 1" appended.
        /// Example: "Level 1" with "Level 1" taken becomes "Level 1 Copy - 1". The out flag reports
        /// only what sanitizing found.
        /// </summary>
        public static string GetUniqueViewName(this string name,
            IList<string> existingNames, out bool hadProhibitedCharacters)
        {
            //sanitize the name, the easiest way to get the checking done is to just check against things that could be view names
            var uniqueName = SanitizeViewName(name, out hadProhibitedCharacters);
            //generate new unique name if necessary
            while (existingNames.Contains(uniqueName)) //view name exists
                //check to see if name is a result of this method
                if (Regex.Replace(uniqueName, @"\d+\s*$", "").EndsWith(" Copy - "))
                {
                    //if Copy - # at the end of string
                    if (uniqueName.Substring(uniqueName.Length - 1).All(char.IsDigit))
                    {
                        //remove the number, increment the number, and tack it back on
                        uniqueName = StringUtil.IncrementAlphanumString(uniqueName);
                    }
                    else
                    {
                        //add a Copy - 1 so subsequent checks can be successful
                        uniqueName = uniqueName + " Copy - 1";
                    }
                }
                else
                {
                    // Example: "Plan" already taken becomes "Plan Copy - 1". The next pass then
                    // sees the suffix and takes the increment branch.
                    uniqueName = uniqueName + " Copy - 1";
                }

            return uniqueName;
        }


        private static string SanitizeViewName(string name,
            out bool hadProhibitedCharacters)
        {
            hadProhibitedCharacters = false;

            // Null or empty input comes back as is, with the flag left false.
            if (string.IsNullOrEmpty(name) == true)
            {
                return name;
            }

            var prohibitedCharacters = new[]
                {'\\', '/', ':', '{', '}', '[', ']', '|', ';', '<', '>', '?', '~'};
            // This first pass only sets the flag; the removal happens in the next loop.
            foreach (var prohibitedCharacter in prohibitedCharacters)
                if (name.Contains(prohibitedCharacter.ToString()))
                {
                    hadProhibitedCharacters = true;
                    break;
                }

            var sanitizedName = name;
            foreach (var prohibitedCharacter in prohibitedCharacters)
                sanitizedName = sanitizedName.Replace(prohibitedCharacter.ToString(),
                    "");

            // Trimming happens after removal, so "  [Level] " ends up as "Level".
            sanitizedName = sanitizedName.Trim();
            // When nothing is left, the name falls back to "View" and the flag is set. This also
            // covers whitespace-only input such as "   ", even though it contained no prohibited
            // characters.
            if (string.IsNullOrWhiteSpace(sanitizedName))
            {
                sanitizedName = "View";
                hadProhibitedCharacters = true;
            }

            return sanitizedName;
        }


        /// <summary>
        ///     Get a viewTypeId based on name using a FilteredElementCollector
        /// </summary>
        public static ElementId GetViewTypeIdByName(Document doc, string stringToSearch)
        {
            // Matches view family types whose family name contains stringToSearch anywhere, so a
            // short search term can hit several types. FirstOrDefault returns the first one in
            // collector order, or null when nothing matches.
            ElementFilter filter =
                new ElementParameterFilter(new FilterStringRule(
                    new ParameterValueProvider(new ElementId(BuiltInParameter.ALL_MODEL_FAMILY_NAME)),
                    new FilterStringContains(), stringToSearch));
            return new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType))
                .WherePasses(filter).ToElementIds().FirstOrDefault();
        }


        public static ElementId GetViewTypeIdByType(Document doc, ViewType vt)
        {
            string typeName;
            // Only the eight listed view types map to a type name; any other type returns null
            // before a collector is built. The name is then matched exactly, unlike the substring
            // search in GetViewTypeIdByName.
            switch (vt)
            {
                case ViewType.FloorPlan:
                    typeName = "Floor Plan";
                    break;
                case ViewType.CeilingPlan:
                    typeName = "Ceiling Plan";
                    break;
                case ViewType.Elevation:
                    typeName = "Elevation";
                    break;
                case ViewType.ThreeD:
                    typeName = "3D View";
                    break;
                case ViewType.EngineeringPlan:
                    typeName = "Structural Plan";
                    break;
                case ViewType.AreaPlan:
                    typeName = "Area Plan";
                    break;
                case ViewType.Section:
                    typeName = "Section";
                    break;
                case ViewType.Detail:
                    typeName = "Detail View";
                    break;
                default:
                    return null;
            }

            ElementFilter filter =
                new ElementParameterFilter(new FilterStringRule(
                    new ParameterValueProvider(new ElementId(BuiltInParameter.ALL_MODEL_TYPE_NAME)),
                    new FilterStringEquals(), typeName));
            return doc.NewCollector().OfClass(typeof(ViewFamilyType))
                .WherePasses(filter).FirstElementId();
        }


        public static View3D Get3dView(Document doc)
        {
            // Prefers the active view when it is 3D. Otherwise it returns the first non-template
            // View3D, or null if the document has none.
            if (doc.ActiveView is View3D v) return v;

            return new FilteredElementCollector(doc).OfClass(typeof(View3D))
                .Cast<View3D>().FirstOrDefault(x => !x.IsTemplate);
        }

        public static View RotateView(View viewToRotate, double angle)
        {
            var doc = viewToRotate.Document;
            var cropBoxId = ViewCropUtil.GetCropBoxForView(viewToRotate);
            var cropBox = doc.GetElement(cropBoxId);
            var cropBoundingBox = viewToRotate.CropBox;
            // The midpoint of the crop box corners, taken into model coordinates.
            var cropCenter = cropBoundingBox.Transform.OfPoint(0.5 * (cropBoundingBox.Max + cropBoundingBox.Min));
            var axis = Line.CreateBound(cropCenter, cropCenter + XYZ.BasisZ);
            // Rotates the crop box element rather than the view itself, which turns the visible
            // crop region. Like any model change, this must run inside an open transaction.
            ElementTransformUtils.RotateElement(doc, cropBox.Id, axis, angle);
            return viewToRotate;
        }

        public static double FindAngleToRotate(CurveLoop cropLoop)
        {
            IList<double> angles = new List<double>();
            IList<IList<Curve>> curveLoopsByAngle = new List<IList<Curve>>();
            foreach (var curve in cropLoop)
            {
                // Each edge's angle from the X axis is taken modulo Angle2Rads(90) and rounded to
                // 8 places. Edges that differ by a multiple of that value, such as the sides of a
                // rotated rectangle, get the same key.
                var angle = Math.Round(
                    XYZ.BasisX.AngleOnPlaneTo(curve.Direction(), XYZ.BasisZ) %
                    Angle2Rads(90), 8);

                // Keys above Angle2Rads(45) are shifted down by Angle2Rads(90), giving a range
                // centred on zero. This makes the returned rotation the smaller of the two
                // equivalent turns.
                if (angle > Angle2Rads(45)) angle = Math.Round(angle - Angle2Rads(90), 8);

                if (angles.Contains(angle))
                {
                    var index = angles.IndexOf(angle);
                    curveLoopsByAngle[index].Add(curve);
                }
                else
                {
                    angles.Add(angle);
                    curveLoopsByAngle.Add(new List<Curve> { curve });
                }
            }

            // Picks the group of parallel or perpendicular edges with the greatest total length.
            // On a tie, OrderBy keeps the original order, so Last picks the tied group that was
            // encountered later.
            var sortedList = curveLoopsByAngle.OrderBy(list => list.Sum(line => line.Length))
                .Last();
            var sortedListIndex = curveLoopsByAngle.IndexOf(sortedList);

            return angles[sortedListIndex];
        }

        public static bool IsViewDimensionable(this View v)
        {
            // Returns true only for the seven listed view types; all others, such as 3D views,
            // return false.
            return v.ViewType == ViewType.AreaPlan || v.ViewType == ViewType.CeilingPlan ||
                   v.ViewType == ViewType.Elevation || v.ViewType == ViewType.FloorPlan ||
                   v.ViewType == ViewType.Section || v.ViewType == ViewType.EngineeringPlan ||
                   v.ViewType == ViewType.Detail;
        }

        public static List<ScheduleField> GetScheduleFields(ScheduleDefinition scheduleDefinition)
        {
            var fieldList = new List<ScheduleField>();
            // Fields are copied in index order from 0 to GetFieldCount() - 1.
            for (var i = 0;
                 i < scheduleDefinition.GetFieldCount();
                 i++) fieldList.Add(scheduleDefinition.GetField(i));

            return fieldList;
        }

        public static string GetScheduleFilterValue(ScheduleFilter scheduleFilter)
        {
            // Kinds are tested in order: double, element id, integer, string. A double is
            // formatted with the current culture.
            if (scheduleFilter.IsDoubleValue) return scheduleFilter.GetDoubleValue().ToString();

            if (scheduleFilter.IsElementIdValue) return scheduleFilter.GetElementIdValue().ToString();

            if (scheduleFilter.IsIntegerValue) return scheduleFilter.GetIntegerValue().ToString();

            if (scheduleFilter.IsStringValue) return scheduleFilter.GetStringValue();

            // When no typed check holds, the result is "Empty" unless IsNullValue is set, in which
            // case it is "NULL".
            if (!scheduleFilter.IsNullValue) return "Empty";

            return "NULL";
        }

        public static void SetScheduleFilterValue(ScheduleDefinition scheduleDefinition,
            int filterPosition, ScheduleFilter scheduleFilter, string value)
        {
            if (scheduleFilter.IsDoubleValue)
            {
                var doubleValue = Convert.ToDouble(value);
                scheduleFilter.SetValue(doubleValue);
                scheduleDefinition.SetFilter(filterPosition, scheduleFilter);
            }
            else if (scheduleFilter.IsElementIdValue)
            {
                var elementIdValue = Convert.ToInt32(value);
                scheduleFilter.SetValue(elementIdValue.ToElementId());
                scheduleDefinition.SetFilter(filterPosition, scheduleFilter);
            }
            else if (scheduleFilter.IsIntegerValue)
            {
                var integerValue = Convert.ToInt32(value);
                scheduleFilter.SetValue(integerValue);
                scheduleDefinition.SetFilter(filterPosition, scheduleFilter);
            }
            else if (scheduleFilter.IsStringValue)
            {
                scheduleFilter.SetValue(value);
                scheduleDefinition.SetFilter(filterPosition, scheduleFilter);
            }
        }

        public static string RemoveUniqueViewName(this string name)
        {
            if (name.Contains(" Copy - "))
            {
                // Everything from the first " Copy - " onward is cut. Example: "Level 1 Copy - 3"
                // becomes "Level 1", and "A Copy - 1 Copy - 2" becomes "A".
                var substStringStart = name.IndexOf(" Copy - ");

                if (substStringStart == -1) return name;

                return name.Remove(substStringStart);
            }

            return name;
        }
    }
}
