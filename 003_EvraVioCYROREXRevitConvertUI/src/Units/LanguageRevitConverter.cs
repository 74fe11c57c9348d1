using EvraVio.CYROREX.Model.Enums;
using RevitLanguageType = Autodesk.Revit.ApplicationServices.LanguageType;

namespace EvraVio.CYROREX.Revit.Convert.Units
{
    /// <summary>
    /// Maps the language Revit runs in to the languages CYROREX names things in.
    /// </summary>
    public static class LanguageRevitConverter
    {
        /// <summary>
        /// A language CYROREX has no strings for falls back to English (USA).
        /// </summary>
        public static LanguageType ConvertRevitLanguageToCYROREXLanguage(RevitLanguageType revitLanguage)
        {
            switch (revitLanguage)
            {
                case RevitLanguageType.German:
                    return LanguageType.German;
                case RevitLanguageType.Spanish:
                    return LanguageType.Spanish;
                case RevitLanguageType.French:
                    return LanguageType.French;
                case RevitLanguageType.Italian:
                    return LanguageType.Italian;
                case RevitLanguageType.Brazilian_Portuguese:
                    return LanguageType.Brazilian_Portuguese;
                case RevitLanguageType.English_GB:
                    return LanguageType.English_GB;
                case RevitLanguageType.Polish:
                    return LanguageType.Polish;
                default:
                    return LanguageType.English_USA;
            }
        }
    }
}
