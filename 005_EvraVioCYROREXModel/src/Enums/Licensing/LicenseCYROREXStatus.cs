/*
 * Four license states by position. Trialing is 0, so an unset field reads as Trialing.
 */
namespace EvraVio.CYROREX.Model.Enums.Licensing
{
    public enum LicenseCYROREXStatus
    {
        Trialing, 
        Active,
        Expired,
        Canceled
    }
}
