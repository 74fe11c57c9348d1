using System.Threading;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

using EvraVio.CYROREX.Core.CommandQueue;

using Xunit;

namespace EvraVio.CYROREX.Tests.Core
{
    public class RevitExecutionQueueTests
    {
        [Fact]
        public void QueuedActions_RunInOrder_OnlyWhenTheHostRunsTheRaisedEvent()
        {
            var uiapp = new UIApplication(new Application("2024"));
            var ran = new List<string>();

            // Queued from another thread, as the add-in's windows do.
            var ui = new Thread(() =>
            {
                RevitExecutionQueue.Enqueue(() => ran.Add("first"));
                RevitExecutionQueue.Enqueue(() => ran.Add("second"));
                RevitExecutionQueue.Enqueue(() => ran.Add("third"));
            });
            ui.Start();
            ui.Join();

            Assert.Empty(ran);
            Assert.True(RevitExecutionQueue.ExternalEvent.IsPending);

            uiapp.RunPendingExternalEvents();

            Assert.Equal(new[] { "first", "second", "third" }, ran);
            Assert.False(RevitExecutionQueue.ExternalEvent.IsPending);
        }
    }
}
