/*
 * Language choices with a converter attribute but no labels. NotSet is last (8), so an unset field
 * reads as English_USA (0).
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LanguageType
    {
        English_USA,
        German,
        Spanish,
        French,
        Italian,
        Brazilian_Portuguese,
        English_GB,
        Polish,
        NotSet
    }
}
