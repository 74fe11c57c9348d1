/*
 * Defines a general-purpose dimensioning task for views by category. The base constructor receives
 * the dimension action together with the view and category objects. The task starts with a fresh
 * DimensionViewByCategorySettings, and the dimension placement and settings are left to the user.
 * It is hosted under the generic tab string from LanguageConverter.
 */
namespace EvraVio.CYROREX.Model.PremadeItems;

using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;

using System;

/// <summary>
/// Task to create dimensions for the selected views and categories.
/// </summary>
public class DimensionViewsByCategoryTask : CYROREXTask
{
    public DimensionViewsByCategoryTask()
        : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.DimensionViewsByCategory();

        Description = "Create dimensions for the views and categories selected." + Environment.NewLine + Environment.NewLine +
                      "Use the task settings to select the dimension placement and dimensions settings.";

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

        // This is a new, empty settings instance with no category list filled in here, unlike the
        // premade presets that fill DimensionCategoryOrGroupSettings.
        Settings = new DimensionViewByCategorySettings();
        TabHost = LanguageConverter.GenericString();
    }
}
