using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Dimensions
{
    /// <summary>
    /// Common base of one dimensioned category and of a group of categories, so both can sit in
    /// one ordered list (see BaseDimensionCategorySettingJsonConverter for reading it back).
    /// </summary>
    [JsonObject]
    public abstract class BaseDimensionCategorySetting
    {
    }
}
