/*
 * Pause entry with an Id and Name, plus the inherited Result.
 */
using PhoneBar.MotionAPI.Interfaces;

namespace PhoneBar.MotionAPI.Response
{
    public class InfoPauseResponse : BaseResponse, IInfoPauseResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
