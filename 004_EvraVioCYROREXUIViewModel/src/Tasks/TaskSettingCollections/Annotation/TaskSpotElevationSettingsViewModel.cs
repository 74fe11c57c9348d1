/*
 * Edits a SpotElevationSettings object in place for a bound settings panel. The selected spot type
 * is resolved against RevitStateViewModel.Instance.SpotElevationTypes and written back as a
 * UniqueId. The top level, bottom level, leader and leader style values pass straight through to
 * the settings, and each setter raises its own change notification. GetCommandSettings returns the
 * same instance that the setters modify.
 */
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Annotation
{
    public class TaskSpotElevationSettingsViewModel : BaseCommandSettingViewModel
    {
        private readonly SpotElevationSettings _settings;
        private ElementViewModel _spotTypeSelected;
        public TaskSpotElevationSettingsViewModel(SpotElevationSettings settings)
        {
            // A null argument gets fresh settings. Otherwise the caller's object is edited
            // directly.
            _settings = settings ?? new SpotElevationSettings();

            // Matches on the saved UniqueId first and falls back to the first available type. The
            // result is null when the document offers none.
            _spotTypeSelected = AvailableSpotTypes.FirstOrDefault(t => t.UniqueId.Equals(_settings.SpotTypeUniqueId))
                ?? AvailableSpotTypes.FirstOrDefault();

            // The resolved id replaces the saved one, and the saved id is kept only when no type
            // could be resolved.
            _settings.SpotTypeUniqueId = _spotTypeSelected?.UniqueId ?? _settings.SpotTypeUniqueId;
        }

        /// <summary>
        /// Spot elevation types available in the document (RevitStateViewModel.SpotElevationTypes).
        /// </summary>
        public ObservableCollection<ElementViewModel> AvailableSpotTypes => RevitStateViewModel.Instance.SpotElevationTypes;

        /// <summary>
        /// Selected spot elevation type.
        /// </summary>
        public ElementViewModel SpotTypeSelected
        {
            get => _spotTypeSelected;
            set
            {

                _spotTypeSelected =  value;
                // A null selection is stored as an empty id string.
                _settings.SpotTypeUniqueId = value?.UniqueId ?? "";
                OnPropertyChanged(nameof(SpotTypeSelected));
            }
        }

        /// <summary>
        /// The top and bottom level flags are independent, so both, either or neither can be set.
        /// </summary>
        public bool TopLevel
        {
            get => _settings.TopLevel;
            set
            {
                _settings.TopLevel = value;
                OnPropertyChanged(nameof(TopLevel));
            }
        }

        public bool BottomLevel
        {
            get => _settings.BottomLevel;
            set
            {
                _settings.BottomLevel = value;
                OnPropertyChanged(nameof(BottomLevel));
            }
        }

        public bool UseLeader
        {
            get => _settings.UseLeader;
            set
            {
                _settings.UseLeader = value;
                OnPropertyChanged(nameof(UseLeader));
            }
        }

        /// <summary>
        /// Leader style when UseLeader is enabled.
        /// </summary>
        public Model.Enums.SpotLeaderStyle LeaderStyle
        {
            get => _settings.LeaderStyle;
            set
            {
                _settings.LeaderStyle = value;
                OnPropertyChanged(nameof(LeaderStyle));
            }
        }

        /// <summary>
        /// No copy is made: the returned object is the one the setters have been changing.
        /// </summary>
        protected override ISDWTaskSettings GetCommandSettings()
        {
            return _settings;
        }
    }
}
