/*
 * Adapts Revit's IExternalCommand entry point to an abstract Execute that takes only the
 * UIApplication, ignoring the message and element set; icon paths default to empty strings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace EvraVio.CYROREX.Core.Application
{
    public abstract class EvraVioRevitCommand : IExternalCommand
    {
        public abstract Autodesk.Revit.UI.Result Execute(UIApplication uiapp);
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Execute(commandData.Application);
        }

        public virtual string IconPath { get; } = "";
        public virtual string TooltipIconPath { get; } = "";
    }
}
