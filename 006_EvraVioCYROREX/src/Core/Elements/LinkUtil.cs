/*
 * Extension methods on a Revit Document that find linked-model instances: one follows a picked
 * reference into its link's document, and the others scan every RevitLinkInstance in the host by
 * name substring, optionally also matching its integer id.
 */
namespace EvraVio.CYROREX.Core.Elements;

using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

public static class LinkUtil
{
    public static Element GetElementFromLinkElement(this Document doc, Reference selection)
    {
        var instance = doc.GetElement(selection) as RevitLinkInstance;
        // LinkedElementId is resolved inside the linked document, not the host.
        return instance.GetLinkDocument().GetElement(selection.LinkedElementId);
    }

    public static RevitLinkInstance GetLinkInstanceFromString(this Document doc, string linkedDocNameAndId)
    {
        var linkedInstances = new FilteredElementCollector(doc)
            .OfClass(typeof(RevitLinkInstance))
            .OfType<RevitLinkInstance>()
            .ToList();

        // For example, "Arch@1234" gives name "Arch" and id "1234"; with no '@', both parts are
        // the whole string.
        var subs = linkedDocNameAndId.Split('@');

        // Returns null when no instance matches both the name and the id.
        var linkedDocNameAndIdInstance = linkedInstances
            .FirstOrDefault(x =>
                x.Name.Contains(subs.FirstOrDefault()) &&
                FamilyElementUtil.GetElementIdInteger(x.Id).ToString().Equals(subs.LastOrDefault()));

        return linkedDocNameAndIdInstance;
    }

    public static List<RevitLinkInstance> GetLinkInstancesFromString(this Document doc, string docName)
    {
        var linkedInstances = new FilteredElementCollector(doc)
            .OfClass(typeof(RevitLinkInstance))
            .OfType<RevitLinkInstance>()
            .ToList();

        // Substring matching returns every instance of a link loaded more than once.
        var linkedDocNameAndIdInstance = linkedInstances
            .Where(x => x.Name.Contains(docName))
            .ToList();

        return linkedDocNameAndIdInstance.ToList();
    }
}
