using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.PremadeItems;
using EvraVio.CYROREX.Revit.Commands.Sheets;
using EvraVio.CYROREX.Revit.Commands.SmartAnnotation;
using EvraVio.CYROREX.Revit.Commands.Views;
using EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors;

using Xunit;

namespace EvraVio.CYROREX.Tests.App
{
    /// <summary>
    /// The dispatch finds a command for what each premade task sets (the ribbon's lookup has none for
    /// legends and spot annotations, which run only from the panel).
    /// </summary>
    public class TaskDispatchTests
    {
        [Fact]
        public void EveryPremadeTask_ReachesItsCommand()
        {
            foreach (var task in PremadeTaskList.Tasks)
            {
                var command = TaskBundleExecuteHelper.FindCommandBasedOnCYROREXTask(task);
                bool panelOnly = task.ActionObject == TaskObject.Legend
                    || task.Action == ItemAction.SpotElevation || task.Action == ItemAction.SpotCoordinate;
                Assert.True(panelOnly == (command == null), task.Name);
            }

            Assert.IsType<CreateViewsByRoomCommand>(TaskBundleExecuteHelper.FindCommandBasedOnCYROREXTask(new CreateViewsByRoomsTask()));
            Assert.IsType<SheetPackCommand>(TaskBundleExecuteHelper.FindCommandBasedOnCYROREXTask(new PlaceSheetsViewsBySheetTask()));
            Assert.IsType<SmartAnnotateCommand>(TaskBundleExecuteHelper.FindCommandBasedOnCYROREXTask(new CreateSmartAnnotationTask()));
        }
    }
}
