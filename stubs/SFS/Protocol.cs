// Stand-in for the server protocol library SFS.Protocol (not shipped): only the name that BillHandlerNet and CouponHTTPHandler alias (`using Protocol = SFS.Protocol;`); nothing of it is used.
namespace SFS
{
    public static class Protocol
    {
    }
}
