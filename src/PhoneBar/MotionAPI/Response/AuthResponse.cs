/*
 * Login reply carrying an id and token, plus the inherited Result.
 */
namespace PhoneBar.MotionAPI.Response
{
    public class AuthResponse : BaseResponse
    {
        public int id { get; set; }
        public string token { get; set; }

        public AuthResponse()
        {            
        }
    }
}
