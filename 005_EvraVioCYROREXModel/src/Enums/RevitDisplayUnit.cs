/*
 * Unit system choice: Imperial is 0 and so the default, and Metric is 1.
 */
namespace EvraVio.CYROREX.Model.Enums
{
    public enum RevitDisplayUnit
    {
        Imperial,
        Metric
    }
}
