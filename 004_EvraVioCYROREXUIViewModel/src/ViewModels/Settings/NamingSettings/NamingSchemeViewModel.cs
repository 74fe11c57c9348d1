/*
 * Edits one naming scheme for a category as an ordered list of unit view models (parameter values,
 * custom text and separators), built from a stored NamingScheme in the constructor and turned back
 * into one by GetScheme. The selectable parameter list has to be loaded before stored units are
 * converted, because parameter units are matched to it by id and dropped when no match exists.
 * Structural changes go through UpdateNamingScheme or AddNamingUnit, which keep each unit's
 * SchemeIndex equal to its position. Setting UseSeparators, Separator or AllCaps rebuilds
 * ExampleText as a preview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.UI.ViewModel.NamingSettings.Helper;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings.NamingUnits;

namespace EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings
{
    public class NamingSchemeViewModel
    {
        private bool _useSeparators;
        public int CategoryElementId { get; private set; }

        public ObservableCollection<ParameterViewModel> SelectableParametersForNaming { get; set; }

        public ObservableCollection<NamingUnitViewModel> DisplayNamingUnits { get; private set; } = new ObservableCollection<NamingUnitViewModel>();

        /// <summary>
        /// Turning this on inserts a separator between neighbouring non-separator units, and
        /// turning it off strips every separator; either way the preview is rebuilt afterwards.
        /// </summary>
        public bool UseSeparators
        {
            get => _useSeparators;
            set
            {
                _useSeparators = value;
                if (value)
                {
                    AddSeparators();
                }
                else
                {
                    RemoveSeparators();
                }
                UpdateExampleText();
            }
        }

        private string _separator;
        private bool _allCaps;

        /// <summary>
        /// Setting this rewrites the Value of every separator unit already in DisplayNamingUnits,
        /// so all separators share one string.
        /// </summary>
        public string Separator
        {
            get => _separator;
            set
            {
                _separator = value;
                UpdateSeparators();
                UpdateExampleText();
            }
        }
        public bool AllCaps
        {
            get => _allCaps;
            set
            {
                _allCaps = value;
                UpdateExampleText();
            }
        }

        public string ExampleText { get; set; }

        public NamingSchemeViewModel(NamingScheme setting)
        {
            // This runs while DisplayNamingUnits is still empty, so the separator pass has nothing
            // to rearrange, but turning separators on still sets a null or blank Separator to "_".
            UseSeparators = setting.UseSeparators;
            CategoryElementId = (int)setting.CategoryEnum;
            // should be before UpdateDisplayNamingUnits
            RefreshParameterViewModels();
            // Each stored separator assigns Separator during this conversion, so the saved
            // separator string replaces the "_" default.
            DisplayNamingUnits = UpdateDisplayNamingUnits(setting.GetNamingSchemeUnits());
            UpdateNamingSchemeIndices();
            AllCaps = setting.AllCaps;
            UpdateExampleText();
        }

        /// <summary>
        /// Converts stored model units into view models in their stored order. A parameter unit
        /// whose id is not in SelectableParametersForNaming is skipped, and so is any unit that is
        /// neither a parameter nor a user unit.
        /// </summary>
        private ObservableCollection<NamingUnitViewModel> UpdateDisplayNamingUnits(IList<INamingUnit> baseNamingUnits)
        {
            ObservableCollection<NamingUnitViewModel> displayNamingUnits = new ObservableCollection<NamingUnitViewModel>();
            foreach (var item in baseNamingUnits)
            {
                NamingUnitViewModel vm = null;

                switch (item)
                {
                    case ParameterNamingUnit paramItem:
                        // Finding Parameter
                        ParameterViewModel param = SelectableParametersForNaming.FirstOrDefault(p => p.ParameterId.Equals(paramItem.ParameterId));
                        if (param != null)
                        {
                            vm = new ParameterNamingUnitViewModel(this, param);
                        }
                        break;
                    case UserNamingUnit userItem:
                        if (!userItem.IsSeparator) vm = new CustomValueNamingUnitViewModel(this, userItem.Value);
                        else
                        {
                            vm = new SeparatorNamingUnitViewModel(this, userItem.Value);
                            // The last separator seen sets the shared Separator. Its setter
                            // updates the current DisplayNamingUnits, not the list being built
                            // here.
                            Separator = userItem.Value;
                        }

                        break;
                }
                if (vm != null) displayNamingUnits.Add(vm);
            }

            return displayNamingUnits;
        }

        /// <summary>
        /// Rebuilds the parameter list for CategoryElementId, sorted by name. Replacing the
        /// collection means units already shown keep the ParameterViewModel instances they were
        /// created with.
        /// </summary>
        public void RefreshParameterViewModels()
        {
            SelectableParametersForNaming = new ObservableCollection<ParameterViewModel>(
                ParameterHelper.GetParametersFromCategory(CategoryElementId)
                    .OrderBy(x => x.ParameterName));

            // For scope boxes with at least one parameter, the NameString parameter is renamed to
            // "<scope box> - <name>". A "<level> - <name>" string parameter with the datum-text id
            // is then appended, after sorting, so it stays last in the list.
            if (CategoryElementId == EnumToIntConverter.ScopeBoxCategoryEnum)
            {
                if (SelectableParametersForNaming.Count > 0)
                {
                    string nameString = LanguageConverter.NameString();
                    string scopeBoxString = LanguageConverter.ScopeBoxString() ;
                    string levelString = LanguageConverter.LevelString();
                    if(SelectableParametersForNaming.Any(x => x.ParameterName == nameString))
                    {
                        var p1 = SelectableParametersForNaming.First(p => p.ParameterName == nameString);
                        p1.ParameterName = scopeBoxString + " - " + SelectableParametersForNaming.First(p => p.ParameterName == nameString).ParameterName;
                    }

                    ParameterViewModel newParam = new ParameterViewModel(CategoryElementId, levelString + " - " + nameString,
                        EnumToIntConverter.Parameter_DatumText, true, storageType: StorageType.String);
                    SelectableParametersForNaming.Add(newParam);
                }
            }
        }

        /// <summary>
        /// Builds a new NamingScheme from the current state. Units map back one to one in display
        /// order, and separator units become UserNamingUnit with IsSeparator set. Only the three
        /// known unit view model types are written.
        /// </summary>
        public NamingScheme GetScheme()
        {
            NamingScheme scheme = new NamingScheme(CategoryElementId)
            {
                UseSeparators = UseSeparators,
                CategoryEnum = CategoryElementId,
                AllCaps = AllCaps,
            };

            IList<INamingUnit> baseNamingUnits = new List<INamingUnit>();

            foreach (var displayUnit in DisplayNamingUnits)
            {
                switch (displayUnit)
                {
                    case ParameterNamingUnitViewModel paramSetting:
                        baseNamingUnits.Add(new ParameterNamingUnit(paramSetting.ParameterId, paramSetting.ParameterName));
                        break;
                    case CustomValueNamingUnitViewModel customValueSetting:
                        baseNamingUnits.Add(new UserNamingUnit(customValueSetting.Value));
                        break;
                    case SeparatorNamingUnitViewModel separatorValueSetting:
                        baseNamingUnits.Add(new UserNamingUnit(separatorValueSetting.Value) { IsSeparator = true });
                        break;
                }
            }

            scheme.UpdateNamingScheme(baseNamingUnits);

            return scheme;
        }

        /// <summary>
        /// Parameters show as a placeholder and custom values as their own text; each is preceded
        /// by a space when separators are off and by nothing when they are on. Separator units add
        /// their value with no space. For example, a parameter followed by custom "A" gives "
        /// [Parameter-Value] A" without separators and "[Parameter-Value]_A" with "_". AllCaps
        /// upper-cases the whole result.
        /// </summary>
        public void UpdateExampleText()
        {
            string exampleText = "";
            string exampleSeparator = UseSeparators ? "" : " ";

            foreach (var item in DisplayNamingUnits)
            {
                switch (item)
                {
                    case ParameterNamingUnitViewModel _:
                        exampleText += exampleSeparator + "[Parameter-Value]";
                        break;
                    case CustomValueNamingUnitViewModel customValue:
                        exampleText += exampleSeparator + customValue.Value;
                        break;

                    case SeparatorNamingUnitViewModel separatorValue:
                        exampleText += separatorValue.Value;
                        break;
                }
            }

            ExampleText = (AllCaps ? exampleText.ToUpper() : exampleText) ?? "";
        }

        public void UpdateSeparators()
        {
            foreach (var item in DisplayNamingUnits)
            {
                if (item is SeparatorNamingUnitViewModel itemAsSeparator)
                {
                    itemAsSeparator.Value = Separator;
                }
            }
        }

        /// <summary>
        /// Drops any old separators, then puts one separator after each kept unit except the unit
        /// equal to the current last unit. For example, [P, C, X] becomes [P, S, C, S, X].
        /// </summary>
        public IList<NamingUnitViewModel> AddSeparators()
        {
            if (string.IsNullOrWhiteSpace(Separator))
            {
                Separator = "_";
            }

            IList<NamingUnitViewModel> newNamingUnits = new List<NamingUnitViewModel>();

            foreach (var item in DisplayNamingUnits)
            {
                if (item is SeparatorNamingUnitViewModel) continue;
                newNamingUnits.Add(item);
                if (!item.Equals(DisplayNamingUnits.Last()))
                {
                    newNamingUnits.Add(new SeparatorNamingUnitViewModel(this, Separator));
                }
            }

            UpdateNamingScheme(newNamingUnits);
            return newNamingUnits;
        }

        /// <summary>
        /// Keeps the non-separator units in their order and rewrites the display list with them.
        /// </summary>
        public void RemoveSeparators()
        {
            IList<NamingUnitViewModel> newNamingUnits = new List<NamingUnitViewModel>();

            foreach (var item in DisplayNamingUnits)
            {
                if (item is SeparatorNamingUnitViewModel)
                    continue;
                newNamingUnits.Add(item);
            }

            UpdateNamingScheme(newNamingUnits);
        }


        /// <summary>
        /// Adds the first parameter in name order that no parameter unit uses yet, testing
        /// containment with the ParameterViewModel's own equality. When every parameter is already
        /// used, it returns without adding anything.
        /// </summary>
        public void AddParameterNamingUnit()
        {
            try
            {
                //Find Parameter to add
                ParameterViewModel newParam =
                    SelectableParametersForNaming.FirstOrDefault(p =>
                        !DisplayNamingUnits.Where(d => d is ParameterNamingUnitViewModel)
                            .Cast<ParameterNamingUnitViewModel>()
                            .Select(n => n.Parameter)
                            .Contains(p));

                if (newParam == null)
                {
                    return;
                }

                if(CategoryElementId == EnumToIntConverter.ScopeBoxCategoryEnum)
                {
                    if (SelectableParametersForNaming.Count > 0)
                    {
                        string nameString = LanguageConverter.NameString();

                        // The rename is made on the shared ParameterViewModel instance, so the
                        // selectable list shows the new name too.
                        if (newParam.ParameterName == nameString)
                        {
                            string scopeBoxString = LanguageConverter.ScopeBoxString();
                            newParam.ParameterName = scopeBoxString + " - " + newParam.ParameterName;
                        }
                    }
                }
               
                AddNamingUnit(new ParameterNamingUnitViewModel(this, newParam));

               
            }
            catch (Exception e)
            {
                AppLog namingSchemeLog = new AppLog
                {
                    Status = Status.Failed,
                    AppAction = AppAction.AddingNamingParameter,
                    Notes = e.ToString()
                };
                CYROREXLogger.Log(namingSchemeLog);
                // The failure is logged and then rethrown as a new exception whose message is the
                // original stack trace text.
                throw new Exception(e.StackTrace);
            }
        }

        public void AddCustomUserNamingUnit(string s)
        {
            try
            {
                AddNamingUnit(new CustomValueNamingUnitViewModel(this, s));
            }
            catch (Exception e)
            {
                AppLog namingSchemeLog = new AppLog
                {
                    Status = Status.Failed,
                    AppAction = AppAction.AddingNamingParameter,
                    Notes = e.ToString()
                };
                // Failures are logged and swallowed, so the caller sees no exception.
                CYROREXLogger.Log(namingSchemeLog);
            }
        }

       

        /// <summary>
        /// Ignores arguments that are not units. With separators on, the separator next to the unit
        /// is removed as well: the one after it for the first unit, otherwise the one before it.
        /// For example, deleting C from [P, S1, C, S2, X] removes S1 at index 1, then C, leaving
        /// [P, S2, X].
        /// </summary>
        public void DeleteNamingUnit(object parameter)
        {
            try
            {
                if (parameter is not NamingUnitViewModel vm) return;
                // A Scheme must have at least 1 component
                if(DisplayNamingUnits.Count <= 1) return;

                if (UseSeparators && !string.IsNullOrWhiteSpace(Separator))
                {
                    if (vm.Equals(DisplayNamingUnits.FirstOrDefault()))
                    {
                        DisplayNamingUnits.RemoveAt(1);
                    }
                    else
                    {
                        DisplayNamingUnits.RemoveAt(DisplayNamingUnits.IndexOf(vm) - 1);
                    }
                }

                // Remove uses Equals, so for a parameter unit it removes the first unit holding an
                // equal parameter.
                DisplayNamingUnits.Remove(vm);
                UpdateNamingSchemeIndices();

               
            }
            catch (Exception e)
            {
                AppLog namingSchemeLog = new AppLog
                {
                    Status = Status.Failed,
                    AppAction = AppAction.DeletingNamingParameter,
                    Notes = e.ToString()
                };
                CYROREXLogger.Log(namingSchemeLog);
            }
        }

        /// <summary>
        /// Refills the existing collection instead of replacing it, so observers of
        /// DisplayNamingUnits keep the same instance and receive change notifications. The units
        /// are then renumbered.
        /// </summary>
        public void UpdateNamingScheme(IList<NamingUnitViewModel> units)
        {
            DisplayNamingUnits.Clear();
            foreach (var unit in units)
            {
                DisplayNamingUnits.Add(unit);
            }

            UpdateNamingSchemeIndices();
        }

        private void AddNamingUnit(NamingUnitViewModel vm)
        {
            if (vm == null) return;
            // With separators on, a separator goes before the new unit, so the new unit joins the
            // end of the separated chain.
            if (UseSeparators && !string.IsNullOrWhiteSpace(Separator))
                DisplayNamingUnits.Add(new SeparatorNamingUnitViewModel(this, Separator));
            DisplayNamingUnits.Add(vm);
            UpdateNamingSchemeIndices();
            UpdateExampleText();
        }

        /// <summary>
        /// Numbers units from 0 to Count-1 in display order. It has to run after any insert or
        /// removal so that SchemeIndex matches position.
        /// </summary>
        private void UpdateNamingSchemeIndices()
        {
            int counter = 0;
            foreach (var unit in DisplayNamingUnits)
            {
                unit.SchemeIndex = counter;
                counter++;
            }
        }

        /// <summary>
        /// Switches the category and reloads its parameters, then replaces all units with the
        /// default naming from MakeDefaultNaming. Only the default's parameter units whose ids
        /// exist in the new category are kept.
        /// </summary>
        public void UpdateNamingSchemeCategoryAndNamingUnits(int newCategoryId)
        {
            CategoryElementId = newCategoryId;
            RefreshParameterViewModels();
            UpdateNamingScheme(UpdateDisplayNamingUnits(NamingScheme.MakeDefaultNaming(TaskObject.IfcEntity, "Sheet")
                .GetNamingSchemeUnits()));
            UpdateNamingSchemeIndices();
            UpdateExampleText();
        }
    }
}
