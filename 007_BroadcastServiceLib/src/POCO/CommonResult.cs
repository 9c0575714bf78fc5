/*
 * Result types returned by mail operations: a success flag with error text, which the two derived
 * types extend with a byte payload and, for one, a total count.
 */
namespace BroadcastServiceLib.POCO
{
    public class CommonResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorDescription { get; set; }
    }

    public class GetPostMarkResult : CommonResult
    {
        public int TotalCount { get; set; }
        public byte[] Result { get; set; }
    }

    public class GetMailChimpListResult : CommonResult
    {
        public byte[] Result { get; set; }
    }
}
