/*
 * Gives each response a Result that starts successful until an error replaces it.
 */
namespace PhoneBar.MotionAPI.Response
{
    public abstract class BaseResponse : Interfaces.IApiResponseBase
    {
        public ResponseResult Result { get; set; }

        public BaseResponse()
        {
            Result = new ResponseResult();
        }
    }
}
