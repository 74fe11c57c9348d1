/*
 * Builds a premade tagging task with the Tag action and the View and Category objects, but with no
 * element selection lists and a default TagCreationSettings. No category or tag setting is preset
 * here.
 */
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class TagViewsByCategoryTaskTask : CYROREXTask
{
    public TagViewsByCategoryTaskTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.TagViewsByCategoryTask();
        Description =
            "Tag all the elements in the views selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        // Settings is a new TagCreationSettings with no TagCategorySettings given, unlike the
        // single-category tasks.
        Settings = new TagCreationSettings();

        // The tab comes from the language converter's generic string, as for the sheets task.
        TabHost = LanguageConverter.LanguageConverter.GenericString();
    }
}
