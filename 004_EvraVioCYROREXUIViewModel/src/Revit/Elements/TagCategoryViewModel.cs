using System.Collections.ObjectModel;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A tag category (e.g. Door Tags), the model category its tags annotate, the tag family types
    /// it offers and the tag placement chosen for it. Lengths are in display units.
    /// </summary>
    public class TagCategoryViewModel : ElementViewModel
    {
        /// <param name="tagCategoryId">Category id of the tags</param>
        /// <param name="categoryName">Name of the tag category</param>
        /// <param name="categoryIdBeingTagged">Category id of the elements the tags annotate</param>
        /// <param name="familySymbolsInCategory">Tag family types of the category</param>
        public TagCategoryViewModel(int tagCategoryId, string categoryName, int categoryIdBeingTagged, ObservableCollection<ElementViewModel> familySymbolsInCategory)
            : base("", tagCategoryId, null, categoryName, false, null)
        {
            CategoryName = categoryName;
            CategoryIdBeingTagged = categoryIdBeingTagged;
            FamilySymbolsInCategory = familySymbolsInCategory ?? new ObservableCollection<ElementViewModel>();

            var unit = CYROREXState.Instance.RevitCYROREXUnit;
            Offset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(unit, 1);
            MaxOffsetFromElement = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(unit, 4);
            ElbowOffset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(unit, 1);
            GroupProximity = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(unit, 15);
        }

        public string CategoryName { get; }

        public int CategoryIdBeingTagged { get; }

        public ObservableCollection<ElementViewModel> FamilySymbolsInCategory { get; }

        public ElementViewModel FamilySymbolSelected { get; set; }

        public bool Leader { get; set; }

        public bool UseAnnotationCollision { get; set; }

        public double Offset { get; set; }

        public double MaxOffsetFromElement { get; set; }

        public TagLeaderCondition TagEndCondition { get; set; }

        public TagOrientation TagOrientation { get; set; }

        public bool UseCustomElbowCondition { get; set; }

        public TagElbowOrientationEnum ElbowOrientation { get; set; }

        public double ElbowOffset { get; set; }

        public TagGroupingStrategy TagGroupingStrategy { get; set; }

        public double GroupProximity { get; set; }

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }

        /// <summary>
        /// A new view model with the same settings; the list of tag family types is shared.
        /// </summary>
        public TagCategoryViewModel Clone()
        {
            return new TagCategoryViewModel(ElementId, CategoryName, CategoryIdBeingTagged, FamilySymbolsInCategory)
            {
                FamilySymbolSelected = FamilySymbolSelected,
                Leader = Leader,
                UseAnnotationCollision = UseAnnotationCollision,
                Offset = Offset,
                MaxOffsetFromElement = MaxOffsetFromElement,
                TagEndCondition = TagEndCondition,
                TagOrientation = TagOrientation,
                UseCustomElbowCondition = UseCustomElbowCondition,
                ElbowOrientation = ElbowOrientation,
                ElbowOffset = ElbowOffset,
                TagGroupingStrategy = TagGroupingStrategy,
                GroupProximity = GroupProximity,
                HorizontalOffset = HorizontalOffset,
                VerticalOffset = VerticalOffset
            };
        }
    }
}
