/*
 * Holds the editable settings of a sheet-creation task. The constructor copies a stored
 * SheetCreationSettings into bindable properties and resolves its references against the current
 * Revit state. GetCommandSettings packs the edited values back into a new SheetCreationSettings.
 * Along the way the stored sheet number is moved past numbers already used by existing sheets, a
 * missing title block falls back to the first available one, and stored parameter filters come
 * back only where that parameter can still be selected. The two Excel-related flags are read from
 * storage only for the Excel-driven task; other tasks keep their true defaults.
 */
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.UI.ViewModel.Helpers;
using EvraVio.CYROREX.UI.ViewModel.ParameterSetter;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Revit.Views;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Sheets
{
    public class TaskSheetCreationSettingsViewModel : BaseCommandSettingViewModel
    {
        public string SheetNumber { get; set; }
        public NamingSchemeViewModel NamingScheme { get; }
        public ElementViewModel TitleBlockType { get; set; }
        public int NumberOfSheets { get; set; }
        public int NumberOfSheetsPerElement { get; set; }
        public bool IsGenericCreation { get; set; }

        public bool UseAsGenericTask { get; set; }

        public ParameterSetterViewModel ParameterSetterViewModel { get; set; }

        /// <summary>
        /// Snapshot of the sheet numbers present when the view model is built. As a field
        /// initializer it is filled before the constructor body runs, and the duplicate check below
        /// relies on that. Sheets created later are not in this list.
        /// </summary>
        private IList<string> takenSheetNumbers = RevitStateViewModel.Instance.Sheets.OfType<SheetViewModel>().Select(s => s.SheetNumber).ToList();

        public bool AvoidDuplicateSheets { get; set; } = true;

        public bool CreateSheetInsideAssembly { get; set; } = true;

        public TaskSheetCreationSettingsViewModel(SheetCreationSettings createSettings,TaskObject taskObject)
        {
            IsGenericCreation = taskObject == TaskObject.SheetCreationGeneric;

            if (createSettings.UseAsGenericTask is bool useAsGenericTask)
                UseAsGenericTask = useAsGenericTask;

            NumberOfSheets = createSettings.NumberOfSheets;

            NumberOfSheetsPerElement = createSettings.NumberOfSheetsPerElement;

            var sheetNumber = createSettings.SheetNumber;

            // Keeps incrementing the stored number until it matches no existing sheet number; a
            // number that is already free is kept as it is.
            if (takenSheetNumbers.Contains(sheetNumber))
            {
                while (takenSheetNumbers.Contains(sheetNumber))
                {
                    sheetNumber = Utils.IncrementAlphanumString(sheetNumber);
                }
            }

            SheetNumber = sheetNumber;

            // Looks the stored title block up by unique id; if it no longer exists, the first
            // loaded title block is used, so TitleBlockType stays null only when the project has
            // no title blocks.
            TitleBlockType = RevitStateViewModel.Instance.TitleBlocks.FirstOrDefault(x => x.UniqueId.Equals(createSettings.TitleBlockTypeUniqueId));

            if (TitleBlockType == null)
            {
                TitleBlockType = RevitStateViewModel.Instance.TitleBlocks.FirstOrDefault();
            }

            NamingScheme = new NamingSchemeViewModel(createSettings.SheetNaming);

            var parameterSetter = new ParameterSetterViewModel(EnumToIntConverter.SheetCategoryEnum);

            // Stored filters whose parameter name is not among the selectable sheet parameters are
            // dropped without notice, so reopened settings can hold fewer filters than were saved.
            if (createSettings.ParameterSetter != null && createSettings.ParameterSetter.Filters.Any())
            {
                foreach (var parameter in createSettings.ParameterSetter.Filters)
                {
                    if (parameterSetter.SelectableParametersForFiltering.Any(x => x.ParameterName.Equals(parameter.ParameterName)))
                    {
                        parameterSetter.AddParameterSet(parameter.CategoryId, parameter.ParameterName, parameter.Input);
                    }
                }
            }

            ParameterSetterViewModel = parameterSetter;

            // Only the Excel-driven task reads these two flags from storage; other tasks keep the
            // default true values, which GetCommandSettings still writes back.
            if (taskObject == TaskObject.CreateSheetWithExcelData)
            {
                if (createSettings.AvoidDuplicateSheets is bool avoidDuplicateSheets)
                    AvoidDuplicateSheets = avoidDuplicateSheets;

                if (createSettings.CreateSheetInsideAssembly is bool createInsideAssembly)
                    CreateSheetInsideAssembly = createInsideAssembly;
            }

        }

        protected override ISDWTaskSettings GetCommandSettings()
        {
            // A blank or whitespace sheet number yields no settings object at all rather than an
            // incomplete one.
            if (string.IsNullOrWhiteSpace(SheetNumber))
            {
                return null;
            }

            // Turns each parameter-set row back into a filter; a row with no parameter chosen
            // gives a filter whose ParameterName is null.
            var parameterSetterFilterSet = new CYROREXFilterSet
            {
                Filters = ParameterSetterViewModel.ParameterSets.Select(f => new CYROREXFilter
                {
                    CategoryId = f.Category,
                    ParameterName = f.CurrentParameter?.ParameterName,
                    Input = f.CurrentUserInput
                }).ToList(),
                Category = EnumToIntConverter.SheetCategoryEnum
            };

            // Initialize the SheetCreationSettings object
            var settingsNext = new SheetCreationSettings
            {
                SheetNumber = SheetNumber,
                SheetNaming = NamingScheme.GetScheme(),
                NumberOfSheets = NumberOfSheets,
                NumberOfSheetsPerElement = NumberOfSheetsPerElement,
                ParameterSetter = parameterSetterFilterSet,
                UseAsGenericTask = UseAsGenericTask,
                AvoidDuplicateSheets = AvoidDuplicateSheets,
                CreateSheetInsideAssembly = CreateSheetInsideAssembly
            };

            // Set optional properties if TitleBlockType is not null
            if (TitleBlockType != null)
            {
                // With no title block, the new settings object keeps whatever
                // TitleBlockTypeUniqueId value SheetCreationSettings starts with.
                settingsNext.TitleBlockTypeUniqueId = TitleBlockType.UniqueId;
            }

            // Return the settings
            return settingsNext;
        }
    }
}
