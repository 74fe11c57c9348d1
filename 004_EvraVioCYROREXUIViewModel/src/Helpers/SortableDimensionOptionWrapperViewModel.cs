using System;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.UI.ViewModel.Helpers
{
    /// <summary>
    /// A dimension option of a category as a tickable, orderable entry. Ticking or unticking it
    /// calls the given action.
    /// </summary>
    public class SortableDimensionOptionWrapperViewModel : BaseViewModel
    {
        private readonly Action _onSelectionChanged;
        private bool _isSelected;

        /// <param name="categoryInt">Category id the option belongs to</param>
        /// <param name="dimensionOption">The dimension option</param>
        /// <param name="isAdvancedOption">True for options offered only outside dimension groups</param>
        /// <param name="onSelectionChanged">Called after IsSelected changes</param>
        /// <param name="isSortable">True when the entry is part of an ordered (composer) list</param>
        public SortableDimensionOptionWrapperViewModel(int categoryInt, DimensionOption dimensionOption, bool isAdvancedOption, Action onSelectionChanged, bool isSortable)
        {
            CategoryInt = categoryInt;
            DimensionOption = dimensionOption;
            IsAdvancedOption = isAdvancedOption;
            IsSortable = isSortable;
            _onSelectionChanged = onSelectionChanged;
        }

        public int CategoryInt { get; }

        public DimensionOption DimensionOption { get; }

        public bool IsAdvancedOption { get; }

        public bool IsSortable { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                _onSelectionChanged?.Invoke();
            }
        }
    }
}
