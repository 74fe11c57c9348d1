/*
 * Checks that saved settings with only a floor plan entry still give a row for every view type in
 * the default scope-box list.
 */
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Views;

using Xunit;

namespace EvraVio.CYROREX.Tests.ViewModel
{
    public class ViewSettingsViewModelTests
    {
        [Fact]
        public void SavedSettingsThatLackSomeViewTypes_GetARowForEveryViewType()
        {
            var saved = new ViewCreationSettings().CreateFloorPlanViewSetting(TaskObject.ScopeBox, true);
            var expected = new ViewCreationSettings().GetViewCreationSettingsList(TaskObject.ScopeBox).Select(s => s.ViewType);

            var viewModel = new TaskCreateViewSettingsViewModel(TaskObject.ScopeBox, saved);

            // Both sides are sorted, so only which view types appear matters, not their row order.
            Assert.Equal(expected.OrderBy(t => t), viewModel.ViewCreationSettings.Select(r => r.ViewType).OrderBy(t => t));
        }
    }
}
