/*
 * Pairs a message text with a ReportType value.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.UI
{
    public class SnackBarMessage
    {
        public string Message { get; set; }
        public ReportType ReportType { get; set; }
    }
}
