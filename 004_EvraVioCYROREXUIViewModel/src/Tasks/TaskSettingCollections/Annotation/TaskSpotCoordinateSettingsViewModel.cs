/*
 * Edits a SpotCoordinateSettings object in place for a bound settings panel. Every setter writes
 * straight into _settings and raises a change notification, and GetCommandSettings hands back that
 * same object. The constructor resolves the selected spot type against
 * RevitStateViewModel.Instance.SpotCoordinateTypes and writes the resolved id back into the
 * settings. The five Place* flags are views over the Positions list rather than stored fields:
 * reading one checks whether the list contains its value, and writing one adds or removes that
 * value before notifying both the flag and Positions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Annotation
{
    public class TaskSpotCoordinateSettingsViewModel : BaseCommandSettingViewModel
    {
        /// <summary>
        /// Either the instance passed in or a new one when null. The caller's object is edited
        /// directly, not copied.
        /// </summary>
        private readonly SpotCoordinateSettings _settings;
        private ElementViewModel _spotTypeSelected;
        public TaskSpotCoordinateSettingsViewModel(SpotCoordinateSettings settings)
        {
            _settings = settings ?? new SpotCoordinateSettings();

            // The null list is replaced here so that later reads of Positions never return null
            // after construction.
            if (_settings.Positions == null)
            {
                _settings.Positions = new List<SpotAnnotationPosition>();
            }

            // First tries the type whose UniqueId matches the saved id, then falls back to the
            // first available type. The result is null only when no spot coordinate types are
            // loaded.
            _spotTypeSelected = AvailableSpotTypes.FirstOrDefault(t => t.UniqueId.Equals(_settings.SpotTypeUniqueId))
                ?? AvailableSpotTypes.FirstOrDefault();

            // The saved id is overwritten by the resolved type's id. For example, a saved id that
            // is no longer in the document becomes the first type's id. When no types exist, the
            // saved id is kept unchanged.
            _settings.SpotTypeUniqueId = _spotTypeSelected?.UniqueId ?? _settings.SpotTypeUniqueId;
        }

        /// <summary>
        /// Spot coordinate types available in the document (RevitStateViewModel.SpotCoordinateTypes).
        /// </summary>
        public ObservableCollection<ElementViewModel> AvailableSpotTypes => RevitStateViewModel.Instance.SpotCoordinateTypes;

        /// <summary>
        /// Selected spot coordinate type.
        /// </summary>
        public ElementViewModel SpotTypeSelected
        {
            get => _spotTypeSelected;
            set
            {
                _spotTypeSelected = value;
                // Clearing the selection stores an empty string as the type id, not null.
                _settings.SpotTypeUniqueId = value?.UniqueId ?? "";
                OnPropertyChanged(nameof(SpotTypeSelected));
            }
        }

        /// <summary>
        /// Placements to create (multiple). Setter replaces the list.
        /// </summary>
        public IEnumerable<SpotAnnotationPosition> Positions
        {
            get => _settings.Positions;
            set
            {
                // Duplicates are dropped, so [Center, Center, TopLeft] is stored as [Center,
                // TopLeft], and null becomes an empty list. Only Positions is notified here, not
                // the individual Place* flags.
                _settings.Positions = value?.Distinct().ToList() ?? new List<SpotAnnotationPosition>();
                OnPropertyChanged(nameof(Positions));
            }
        }

        public bool PlaceBottomLeft
        {
            get => HasPosition(SpotAnnotationPosition.BottomLeft);
            set => SetPosition(SpotAnnotationPosition.BottomLeft, value, nameof(PlaceBottomLeft));
        }

        public bool PlaceBottomRight
        {
            get => HasPosition(SpotAnnotationPosition.BottomRight);
            set => SetPosition(SpotAnnotationPosition.BottomRight, value, nameof(PlaceBottomRight));
        }

        public bool PlaceTopLeft
        {
            get => HasPosition(SpotAnnotationPosition.TopLeft);
            set => SetPosition(SpotAnnotationPosition.TopLeft, value, nameof(PlaceTopLeft));
        }

        public bool PlaceTopRight
        {
            get => HasPosition(SpotAnnotationPosition.TopRight);
            set => SetPosition(SpotAnnotationPosition.TopRight, value, nameof(PlaceTopRight));
        }

        public bool PlaceCenter
        {
            get => HasPosition(SpotAnnotationPosition.Center);
            set => SetPosition(SpotAnnotationPosition.Center, value, nameof(PlaceCenter));
        }

        /// <summary>
        /// Returns false when the list is null instead of throwing.
        /// </summary>
        private bool HasPosition(SpotAnnotationPosition position)
        {
            return _settings.Positions != null && _settings.Positions.Contains(position);
        }

        /// <summary>
        /// The list is changed only when the requested state differs from the current one, so
        /// repeated true writes never add a duplicate. Both notifications are raised even when
        /// nothing changed.
        /// </summary>
        private void SetPosition(SpotAnnotationPosition position, bool on, string propertyName)
        {
            if (_settings.Positions == null)
            {
                _settings.Positions = new List<SpotAnnotationPosition>();
            }

            bool has = _settings.Positions.Contains(position);
            if (on && !has)
            {
                _settings.Positions.Add(position);
            }
            else if (!on && has)
            {
                // List.Remove drops only the first matching entry.
                _settings.Positions.Remove(position);
            }

            OnPropertyChanged(propertyName);
            OnPropertyChanged(nameof(Positions));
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
        public SpotLeaderStyle LeaderStyle
        {
            get => _settings.LeaderStyle;
            set
            {
                _settings.LeaderStyle = value;
                OnPropertyChanged(nameof(LeaderStyle));
            }
        }

        /// <summary>
        /// Returns the live settings object, so any later UI edit also changes what the caller
        /// already holds.
        /// </summary>
        protected override ISDWTaskSettings GetCommandSettings()
        {
            return _settings;
        }
    }
}
