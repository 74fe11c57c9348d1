/*
 * Converts between integers, enum values and display text. GetDescription returns an enum member's
 * DescriptionAttribute text, or falls back to ToString for non-enums and for members without the
 * attribute.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class EnumUtil
    {
        public static T ParseEnum<T>(int i) where T : struct
        {
            // The boolean result of TryParse is ignored, so a failed parse returns default(T)
            // rather than throwing.
            Enum.TryParse(i.ToString(), out T result);
            return result;
        }

        public static string GetDescription<T>(this T e) where T : IConvertible
        {
            if (e is Enum)
            {
                var type = e.GetType();
                var values = Enum.GetValues(type);

                // Scans every defined value and keeps only the one whose integer equals e's, so
                // the matching member name can be looked up by reflection.
                foreach (int val in values)
                {
                    if (val != e.ToInt32(CultureInfo.InvariantCulture)) continue;
                    var memInfo = type.GetMember(type.GetEnumName(val));
                    if (memInfo[0]
                            .GetCustomAttributes(typeof(DescriptionAttribute), false)
                            .FirstOrDefault() is DescriptionAttribute descriptionAttribute)
                    {
                        return descriptionAttribute.Description;
                    }
                }
            }

            return e.ToString();
        }
    }
}
