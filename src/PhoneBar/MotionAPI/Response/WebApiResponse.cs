/*
 * Envelope pairing a payload of type T with an Error flag and Message, starting error-free and
 * empty.
 */
using PhoneBar.MotionAPI.Interfaces;

namespace PhoneBar.MotionAPI.Response
{
    public class WebApiResponse<T> : IWebApiResponse<T>, IWebApiResponse
    {
        public bool Error { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }

        public WebApiResponse()
        {
            Error = false;
            Message = string.Empty;
        }
    }
}
