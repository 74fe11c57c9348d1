/*
 * Exposes smart annotation settings for editing by wrapping one SmartAnnotationSettings object and
 * a view model for each discipline row in it. Every property getter reads that object and every
 * setter writes to it and then raises a change notification. The rows and their rule view models
 * wrap the same objects the settings hold. Spot elevation and slope tag type choices are looked up
 * in RevitStateViewModel.Instance each time they are read, and they are stored back only as unique
 * id strings. GetCommandSettings hands back the wrapped object itself, so it carries whatever the
 * bindings have written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation;
using EvraVio.CYROREX.Model.Enums.SmartAnnotation;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.SmartAnnotation;

public class TaskSmartAnnotationSettingsViewModel : BaseCommandSettingViewModel
{
    /// <summary>
    /// The field is never reassigned after construction, although the constructor may replace its
    /// Disciplines list.
    /// </summary>
    private readonly SmartAnnotationSettings _settings;

    public TaskSmartAnnotationSettingsViewModel(SmartAnnotationSettings settings)
    {
        // A null argument falls back to CreateDefault, so _settings is never null after this line.
        _settings = settings ?? SmartAnnotationSettings.CreateDefault();

        // Defensive: if a persisted settings blob has no discipline rows,
        // swap in the pristine defaults with the full
        // curated category set per discipline.
        if (!_settings.Disciplines.Any())
        {
            // This must happen before the discipline view models are built below, or the
            // Disciplines list would come out empty.
            _settings.Disciplines = SmartAnnotationSettings.CreateDefault().Disciplines;
        }

        // The list is built only once. Each row wraps the discipline object taken from _settings,
        // so a later replacement of _settings.Disciplines is not reflected here.
        Disciplines = _settings.Disciplines
            .Select(d => new SmartAnnotationDisciplineViewModel(d))
            .ToList();
    }

    public List<SmartAnnotationDisciplineViewModel> Disciplines { get; }

    /// <summary>
    /// These setters do no range checks and no equality checks, so assigning the current value
    /// still raises PropertyChanged.
    /// </summary>
    public double StandoffMm
    {
        get => _settings.StandoffMm;
        set { _settings.StandoffMm = value; OnPropertyChanged(nameof(StandoffMm)); }
    }

    public double StackSpacingMm
    {
        get => _settings.StackSpacingMm;
        set { _settings.StackSpacingMm = value; OnPropertyChanged(nameof(StackSpacingMm)); }
    }

    public double CongestionWindowMm
    {
        get => _settings.CongestionWindowMm;
        set { _settings.CongestionWindowMm = value; OnPropertyChanged(nameof(CongestionWindowMm)); }
    }

    public int CongestionThreshold
    {
        get => _settings.CongestionThreshold;
        set { _settings.CongestionThreshold = value; OnPropertyChanged(nameof(CongestionThreshold)); }
    }

    public StackSidePreference PreferredSide
    {
        get => _settings.PreferredSide;
        set { _settings.PreferredSide = value; OnPropertyChanged(nameof(PreferredSide)); }
    }

    public bool HighQuality
    {
        get => _settings.HighQuality;
        set { _settings.HighQuality = value; OnPropertyChanged(nameof(HighQuality)); }
    }

    public bool MergeElevationWithSizeTag
    {
        get => _settings.MergeElevationWithSizeTag;
        set { _settings.MergeElevationWithSizeTag = value; OnPropertyChanged(nameof(MergeElevationWithSizeTag)); }
    }

    public ElevationDatumMode DatumMode
    {
        get => _settings.DatumMode;
        set { _settings.DatumMode = value; OnPropertyChanged(nameof(DatumMode)); }
    }

    public SmartAnnotationRerunMode RerunMode
    {
        get => _settings.RerunMode;
        set { _settings.RerunMode = value; OnPropertyChanged(nameof(RerunMode)); }
    }

    /// <summary>
    /// This returns the live object and not a new one, so any edit made through this view model
    /// after the call also changes what was returned.
    /// </summary>
    protected override ISDWTaskSettings GetCommandSettings() => _settings;
}

/// <summary>
/// Per-discipline view model. Edits literally mutate the underlying settings
/// row, so no manual sync is needed when the settings are collected.
/// </summary>
public class SmartAnnotationDisciplineViewModel : BaseViewModel
{
    /// <summary>
    /// This is the same object held in the parent settings' Disciplines list, so writes here land
    /// directly in the saved settings.
    /// </summary>
    private readonly SmartAnnotationDisciplineSettings _discipline;
    
    public SmartAnnotationDisciplineViewModel(SmartAnnotationDisciplineSettings discipline)
    {
        _discipline = discipline;
        // Rule view models are created only here, so a rule added to the row later gets no view
        // model.
        CategoryRules = discipline.CategoryRules
            .Select(r => new SmartAnnotationCategoryRuleViewModel(r))
            .ToList();
    }

    public MEPDiscipline Discipline => _discipline.Discipline;

    /// <summary>
    /// Any discipline value not matched by the earlier arms, including Electrical itself, shows as
    /// "Electrical".
    /// </summary>
    public string DisplayName => _discipline.Discipline switch
    {
        MEPDiscipline.Hvac => "HVAC",
        MEPDiscipline.PipingHydronic => "Piping",
        MEPDiscipline.PlumbingDrainage => "Plumbing",
        MEPDiscipline.FireProtection => "Fire",
        _ => "Electrical",
    };

    public List<SmartAnnotationCategoryRuleViewModel> CategoryRules { get; }

    // ─── Discipline-level toggles ──────────────────────────────────────

    public bool Enabled
    {
        get => _discipline.Enabled;
        set { _discipline.Enabled = value; OnPropertyChanged(nameof(Enabled)); }
    }

    public bool ElevationEnabled
    {
        get => _discipline.ElevationEnabled;
        set { _discipline.ElevationEnabled = value; OnPropertyChanged(nameof(ElevationEnabled)); }
    }

    public ElevationReferenceMode ElevationReference
    {
        get => _discipline.ElevationReference;
        set { _discipline.ElevationReference = value; OnPropertyChanged(nameof(ElevationReference)); }
    }

    public string ElevationPrefix
    {
        get => _discipline.ElevationPrefix;
        set { _discipline.ElevationPrefix = value; OnPropertyChanged(nameof(ElevationPrefix)); }
    }

    public bool SlopeTagsEnabled
    {
        get => _discipline.SlopeTagsEnabled;
        set { _discipline.SlopeTagsEnabled = value; OnPropertyChanged(nameof(SlopeTagsEnabled)); }
    }

    /// <summary>
    /// A new list is built on every read from the singleton's current types. If the singleton holds
    /// null, the result is an empty list and not null.
    /// </summary>
    public List<ElementViewModel> AvailableSpotElevationTypes =>
        RevitStateViewModel.Instance.SpotElevationTypes?.ToList()
        ?? new List<ElementViewModel>();

    public ElementViewModel SpotElevationTypeSelected
    {
        // An empty stored id gives null. A stored id that matches no available type also gives
        // null, but the stored id is left in place. The match uses string.Equals, which is ordinal
        // and case-sensitive.
        get => string.IsNullOrEmpty(_discipline.SpotElevationTypeUniqueId)
            ? null
            : AvailableSpotElevationTypes.FirstOrDefault(t => _discipline.SpotElevationTypeUniqueId.Equals(t.UniqueId));
        // Clearing the selection stores an empty string, never null, and the getter reads an empty
        // string as no selection.
        set { _discipline.SpotElevationTypeUniqueId = value?.UniqueId ?? ""; OnPropertyChanged(nameof(SpotElevationTypeSelected)); }
    }

    /// <summary>
    /// Collects the family types of every tag category that tags one of
    /// this discipline's rule categories, each type only once.
    /// </summary>
    public List<ElementViewModel> AvailableSlopeTagTypes
    {
        get
        {
            // Example: rule categories 1 and 2 whose tag categories hold types with ids {A, B} and
            // {B, C} give [A, B, C]. Each id is kept once, at its first position.
            var aggregated = new List<ElementViewModel>();
            var seen = new HashSet<string>();
            foreach (var rule in _discipline.CategoryRules)
            {
                // Only the first tag category that tags the rule's category is used. The
                // null-conditional operator yields null when the singleton has no tag categories,
                // and that rule is then skipped.
                var tagCat = RevitStateViewModel.Instance.TagCategories?
                    .FirstOrDefault(c => c.CategoryIdBeingTagged == rule.CategoryId);
                if (tagCat?.FamilySymbolsInCategory == null) continue;
                foreach (var ft in tagCat.FamilySymbolsInCategory)
                {
                    // Types with a null or empty unique id are skipped, because they could never
                    // match a stored selection.
                    if (string.IsNullOrEmpty(ft?.UniqueId)) continue;
                    // HashSet.Add returns false for an id it has already seen, so a repeated type
                    // is not added again.
                    if (seen.Add(ft.UniqueId)) aggregated.Add(ft);
                }
            }
            return aggregated;
        }
    }

    public ElementViewModel SlopeTagTypeSelected
    {
        // Each read of this getter rebuilds the whole aggregated list through
        // AvailableSlopeTagTypes.
        get => string.IsNullOrEmpty(_discipline.SlopeTagTypeUniqueId)
            ? null
            : AvailableSlopeTagTypes.FirstOrDefault(t => _discipline.SlopeTagTypeUniqueId.Equals(t.UniqueId));
        set { _discipline.SlopeTagTypeUniqueId = value?.UniqueId ?? ""; OnPropertyChanged(nameof(SlopeTagTypeSelected)); }
    }

    public bool RiseDropTagsEnabled
    {
        get => _discipline.RiseDropTagsEnabled;
        set { _discipline.RiseDropTagsEnabled = value; OnPropertyChanged(nameof(RiseDropTagsEnabled)); }
    }

    public UndergroundRule UndergroundRule
    {
        get => _discipline.UndergroundRule;
        set { _discipline.UndergroundRule = value; OnPropertyChanged(nameof(UndergroundRule)); }
    }
}
