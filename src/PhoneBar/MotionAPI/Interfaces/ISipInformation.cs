/*
 * SIP settings nested in a user response: auto-answer, expiration, port.
 */
namespace PhoneBar.MotionAPI.Interfaces
{
    public interface ISipInformation
    {
        bool AutoAnswer { get; set; }
        int ExpirationTimeSec { get; set; }
        int Port { get; set; }
    }
}
