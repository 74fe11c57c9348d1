/*
 * Builds a premade tagging task whose base receives TaskObject.Sheet instead of TaskObject.View.
 * It sets no element selection lists and passes a default TagCreationSettings, so no category or
 * tag setting is preset.
 */
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class TagSheetsByCategoryTaskTask : CYROREXTask
{
    public TagSheetsByCategoryTaskTask() : base(ItemAction.Tag, TaskObject.Sheet, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.TagSheetsByCategory();
        Description =
            "Tag all the elements in the views within the sheets selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        // The icon is looked up with TaskObject.View, so it is the same icon the view tagging
        // tasks get.
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        Settings = new TagCreationSettings();

        // The tab comes from the language converter's generic string.
        TabHost = LanguageConverter.LanguageConverter.GenericString();
    }
}
