/*
 * Edits legend creation settings by copying the stored values into plain properties when the
 * object is built, then building a new LegendCreationSettings from those properties when the
 * settings are collected. Stored unique ids are resolved to element view models from lists on
 * RevitStateViewModel.Instance, and the selections are turned back into ids on save. Offsets go
 * through UnitUtil with the project's unit setting: into display units on load and back on save.
 * The properties are plain auto-properties and raise no change notifications.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Views;

public class TaskCreateLegendCategorySettingsViewModel : BaseCommandSettingViewModel
{
    public double OffsetBetweenFamilyTypes { get; set; }
    
    public ElementViewModel ViewTemplateSelected { get; set; }
    public ElementViewModel SourceViewSelected { get; set; }
    
    public bool CreateDimensions { get; set; }
    public double OffsetDimensions { get; set; }
    public ElementViewModel DimensionTypeSelected { get; set; }
    public bool OverrideDimension { get; set; }
    public string OverrideDimensionText { get; set; }
    
    public ElementViewModel PhaseCreatedSelected { get; set; }
    public ElementViewModel PhaseDemoSelected { get; set; }
    
    public bool CreateFamilyTypeMark { get; set; }
    
    public TaskCreateLegendCategorySettingsViewModel(LegendCreationSettings createLegendSettings)
    {
        
        // The stored offset is converted into display units here, and GetCommandSettings converts
        // it back with GetCorrectUnitsBasedOnProjectUnits.
        OffsetBetweenFamilyTypes = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, createLegendSettings.Offset);
        
        // View Template
        var viewTemplates = RevitStateViewModel.Instance.ViewTemplates;
        // If the stored id matches no template, the first template is chosen instead. The result
        // is null only when there are no view templates.
        ViewTemplateSelected = viewTemplates.FirstOrDefault(x => x.UniqueId.Equals(createLegendSettings.ViewTemplate)) ?? viewTemplates.FirstOrDefault();

        // SourceViewSelected
        SourceViewSelected = RevitStateViewModel.Instance.Views.FirstOrDefault(x => x.UniqueId.Equals(createLegendSettings.SourceViewUniqueId));
        
        // This uses the same fallback as the view template: the first dimension type is used when
        // the stored id matches none.
        DimensionTypeSelected = RevitStateViewModel.Instance.DimensionTypes.FirstOrDefault(x => x.UniqueId.Equals(createLegendSettings.DimensionTypeUniqueId)) ?? RevitStateViewModel.Instance.DimensionTypes.FirstOrDefault();
        OffsetDimensions = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, createLegendSettings.DimensionOffset);
        CreateDimensions = createLegendSettings.CreateLegendDimensions;
        OverrideDimension = createLegendSettings.OverrideDimension;
        OverrideDimensionText = createLegendSettings.OverrideDimensionText;

        // Phasing
        PhaseCreatedSelected = RevitStateViewModel.Instance.Phases.FirstOrDefault(p => p.UniqueId.Equals(createLegendSettings.PhaseCreatedUniqueId)) ?? RevitStateViewModel.Instance.Phases.FirstOrDefault();
        // Both phases fall back to the first phase, so two unknown ids resolve to the same phase.
        // Both stay null only when the phase list is empty.
        PhaseDemoSelected = RevitStateViewModel.Instance.Phases.FirstOrDefault(p => p.UniqueId.Equals(createLegendSettings.PhaseDemoUniqueId)) ?? RevitStateViewModel.Instance.Phases.FirstOrDefault();
        
    }

    /// <summary>
    /// A new object is built on every call rather than updating the one passed to the constructor,
    /// so any field not assigned below keeps the LegendCreationSettings default.
    /// </summary>
    protected override ISDWTaskSettings GetCommandSettings()
    {
        // A null dimension type, view template or source view is saved as an empty string, whereas
        // the phases are read directly and must be set.
        return new LegendCreationSettings()
        {
            Offset = UnitUtil.GetCorrectUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, OffsetBetweenFamilyTypes),
            CreateLegendDimensions = CreateDimensions,
            DimensionTypeUniqueId = DimensionTypeSelected == null ? "" : DimensionTypeSelected.UniqueId,
            OverrideDimension = OverrideDimension,
            OverrideDimensionText = OverrideDimensionText,
            ViewTemplate = ViewTemplateSelected == null ? "" : ViewTemplateSelected.UniqueId,
            SourceViewUniqueId = SourceViewSelected == null ? "" : SourceViewSelected.UniqueId,
            DimensionOffset = UnitUtil.GetCorrectUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, OffsetDimensions),
            PhaseCreatedUniqueId = PhaseCreatedSelected.UniqueId,
            PhaseDemoUniqueId = PhaseDemoSelected.UniqueId
        };
    }
}
