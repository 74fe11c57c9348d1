/*
 * Defines the sheet-pack error raised for an unsupported zone anchor point, with its message taken
 * from the enum description.
 */
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
    public class UnsupportedZoneAnchordPointException : CYROREXException
    {
        public UnsupportedZoneAnchordPointException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.UnsupportedZoneAnchordPoint)) { }
    }

}
