/*
 * Checks that CreateAppLogsViewModels keeps only the thirty newest of forty timestamped logs,
 * newest first. Two fresh view models given the same input must build the same list.
 */
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.UI.ViewModel.StatusReport;

using Xunit;

namespace EvraVio.CYROREX.Tests.ViewModel
{
    public class StatusReportTests
    {
        [Fact]
        public void OpeningTheStatusReportTwice_ShowsTheNewestThirtyAppLogsFirstEachTime()
        {
            var start = new DateTime(2026, 1, 1);
            // Log i is stamped i minutes after the start, so "log 40" is the newest.
            var appLogs = Enumerable.Range(1, 40).Select(i => (start.AddMinutes(i), new AppLog { Name = "log " + i })).ToList();

            var first = new StatusReportControlViewModel().CreateAppLogsViewModels(appLogs);
            var second = new StatusReportControlViewModel().CreateAppLogsViewModels(appLogs);

            Assert.Equal(30, first.Count);
            Assert.Equal("log 40", first.First().Name);
            Assert.Equal(first.Select(l => l.Name), second.Select(l => l.Name));
        }
    }
}
