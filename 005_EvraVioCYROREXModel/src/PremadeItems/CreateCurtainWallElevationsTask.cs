/*
 * Builds a premade task that creates elevation views for walls picked by Type-parameter filters.
 * The constructor makes a fresh ViewCreationSettings, passes it to
 * CreateCurtainWallElevationsViewSettings, and only then assigns it to Settings. That helper also
 * sets the task's ElementSelectionLists and ElementSelectionOptions, so those two properties are
 * filled as a side effect of preparing the settings.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class CreateCurtainWallElevationsTask : CYROREXTask
    {
        public CreateCurtainWallElevationsTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.CreateCurtainWallElevations();
            // The two Environment.NewLine values separate the description's first two sentences
            // from the settings hint with a blank line.
            Description = $"Create curtain wall elevations. The number of views and the view naming scheme will be based on the curtain walls selected.{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);
            var settings = new ViewCreationSettings();
            CreateCurtainWallElevationsViewSettings(settings);
            Settings = settings;

            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
        private void CreateCurtainWallElevationsViewSettings(ViewCreationSettings settings)
        {
            // The parameter is already typed ViewCreationSettings, so this pattern fails only for
            // null. In that case neither selection property is set.
            if (!(settings is ViewCreationSettings viewTaskSettings))
            {
                return;
            }

            // Only the first entry whose ViewType is Elevation is switched on. If none exists,
            // settingToChange stays null.
            var settingToChange = viewTaskSettings.AllViewCreationSettings.FirstOrDefault(s => s.ViewType == ViewType.Elevation);
            if (settingToChange != null)
            {
                settingToChange.MakeView = true;
            }

            ElementSelectionLists = new List<ElementSelectionList>()
            {
                new ElementSelectionList()
                {
                    // The wall category's filter set holds two Contains filters on the Type
                    // parameter. One matches the fixed literal "Storefront"; the other matches
                    // LanguageConverter.CurtainWallString. TrueForAll is false.
                    AllowCategoryChange = true,
                    CategoryId = -2000011,
                    CategoryName = "Walls",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>()
                        {
                            new CYROREXFilter()
                            {
                                CategoryId = -2000011,
                                Evaluator = FilterEvaluator.Contains,
                                ParameterName = LanguageConverter.LanguageConverter.TypeString(),
                                Input = "Storefront"
                            },
                            new CYROREXFilter()
                            {
                                CategoryId = -2000011,
                                Evaluator = FilterEvaluator.Contains,
                                ParameterName = LanguageConverter.LanguageConverter.TypeString(),
                                Input = LanguageConverter.LanguageConverter.CurtainWallString()
                            }
                        },
                        TrueForAll = false,
                        Category = -2000011,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                }
            };
            // Replaces the task's selection options with the single ExistingElements entry,
            // matching the selection list above.
            ElementSelectionOptions = new List<ElementSelectionOption>()
            {
               ElementSelectionOption.ExistingElements
            };

            // Passes the entry already found in AllViewCreationSettings to AddSetting. This runs
            // after both selection properties are assigned, and it passes null when no Elevation
            // entry was found.
            settings.AddSetting(settingToChange);
        }
    }
}
