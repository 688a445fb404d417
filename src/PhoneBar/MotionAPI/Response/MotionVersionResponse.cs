/*
 * Version reply whose phonebar number selects which web API client gets created.
 */
namespace PhoneBar.MotionAPI.Response
{
    public class MotionVersionResponse : BaseResponse
    {
        public int phonebar { get; set; }
    }
}
