using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace EvraVio.CYROREX.Model.Converters
{
    /// <summary>
    /// Shows an enum value as the text of its [Description] attribute, and reads it back from that text.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type) : base(type) { }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                // An undefined number or a combined flags value has no field of that name, so it
                // gives an empty string.
                FieldInfo field = value.GetType().GetField(value.ToString());
                if (field != null)
                {
                    var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                    // A missing or empty description falls back to the member name.
                    return attribute == null || string.IsNullOrEmpty(attribute.Description) ? value.ToString() : attribute.Description;
                }
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                    // The match is exact and case-sensitive, and with duplicate descriptions the
                    // first field wins. Any other text goes to EnumConverter, which parses member
                    // names.
                    if (attribute != null && attribute.Description == text)
                        return field.GetValue(null);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
