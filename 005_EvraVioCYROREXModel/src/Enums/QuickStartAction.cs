/*
 * Six quick-start actions, numbered by position from CreateViews = 0 to GuidedTour = 5.
 */
namespace EvraVio.CYROREX.Model.Enums
{
    public enum QuickStartAction
    {
        CreateViews,
        Tag,
        Dimension,
        Bundle,
        AIAssistant,
        GuidedTour
    }
}
