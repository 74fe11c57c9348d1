/*
 * Exposes one SmartAnnotationCategoryRule for binding. Each setter writes straight into the
 * wrapped rule and raises a change notification, so edits change the rule object itself. Category
 * name and id are read-only. The selectable tag types come from the tag category in the current
 * Revit state whose tagged category id matches the rule, or form an empty list when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.SmartAnnotation
{
    public class SmartAnnotationCategoryRuleViewModel : BaseViewModel
    {
        private readonly SmartAnnotationCategoryRule _rule;

        public SmartAnnotationCategoryRuleViewModel(SmartAnnotationCategoryRule rule)
        {
            _rule = rule;
        }

        public string CategoryName => _rule.CategoryName;
        public int CategoryId => _rule.CategoryId;

        public bool Enabled
        {
            get => _rule.Enabled;
            set
            {
                _rule.Enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        /// <summary>
        /// Rebuilt on every read, so the list follows the current Revit state rather than a
        /// snapshot.
        /// </summary>
        public List<ElementViewModel> AvailableTagTypes =>
            RevitStateViewModel.Instance.TagCategories
                ?.FirstOrDefault(c => c.CategoryIdBeingTagged == _rule.CategoryId)?.FamilySymbolsInCategory
                ?.ToList() ?? new List<ElementViewModel>();

        public ElementViewModel TagTypeSelected
        {
        // An empty stored id means no tag type, and a stored id with no matching available type
        // also reads as null.
        get =>
            string.IsNullOrEmpty(_rule.TagTypeUniqueId)
                ? null
                : AvailableTagTypes.FirstOrDefault(t => _rule.TagTypeUniqueId.Equals(t.UniqueId));

        set
        {
            // Clearing the selection stores an empty string, which the getter reads back as null.
            _rule.TagTypeUniqueId = value?.UniqueId ?? "";
            OnPropertyChanged(nameof(TagTypeSelected));
        }
        }


        public double RepeatIntervalMm
        {
            get => _rule.RepeatIntervalMm;
            set
            {
                _rule.RepeatIntervalMm = value;
                OnPropertyChanged(nameof(RepeatIntervalMm));
            }
        }

        public bool TagOncePerGroup
        {
            get => _rule.TagOncePerGroup;
            set
            {
                _rule.TagOncePerGroup = value;
                OnPropertyChanged(nameof(TagOncePerGroup));
            }
        }
    }
}
