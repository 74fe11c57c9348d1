/*
 * Sets up the sheet-based counterpart of the view dimension task. The base constructor gets the
 * sheet and category objects, but the task reuses DimensionViewByCategorySettings. Only the target
 * object, name and description differ from the by-view task.
 */
namespace EvraVio.CYROREX.Model.PremadeItems;

using System;

using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;

/// <summary>
/// Task to create dimensions for each selected sheet.
/// </summary>
public class DimensionViewsBySheetTask : CYROREXTask
{
    public DimensionViewsBySheetTask()
        : base(ItemAction.Dimension, TaskObject.Sheet, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.DimensionSheetsByCategory();

        Description = "Create dimensions for each sheet selected." + Environment.NewLine + Environment.NewLine +
                      "Use the task settings to select the dimension placement and dimensions settings.";

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

        // This is the same settings type as the by-view task, created empty, so any category
        // choices come from the user.
        Settings = new DimensionViewByCategorySettings();
        TabHost = LanguageConverter.GenericString();
    }
}
