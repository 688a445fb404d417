/*
 * Shared contract for API responses that carry a single ResponseResult.
 */
using PhoneBar.MotionAPI.Response;

namespace PhoneBar.MotionAPI.Interfaces
{
    public interface IApiResponseBase
    {
        ResponseResult Result { get; set; }
    }
}
