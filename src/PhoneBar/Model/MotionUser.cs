using PhoneBar.MotionAPI.Interfaces;

namespace PhoneBar.Model
{
    /// <summary>
    /// Entidade <c>MotionUser</c>, usada para receber do servidor os dados do agent após o login
    /// </summary>
    public class MotionUser : IUserResponse
    {
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool EnableSettings { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Starts with the SIP defaults, since both logins write into it straight away.
        /// </summary>
        public ISipInformation InfoSip { get; set; } = new MotionSipInformation();
        public string Internal { get; set; }
        public string Password { get; set; }
        public bool Paused { get; set; }
        public bool PhoneBarRemoteControl { get; set; }
        public int PhoneBarRemoteControlPort { get; set; }
        public bool PhoneBarRingInUse { get; set; }
        public string Reason { get; set; }
        public bool Recording { get; set; }
        public bool ShowOmniDesktop { get; set; }
        public string Token { get; set; }
        public string UserName { get; set; }
        public int Version { get; set; }
        public bool PhoneBarUnconditional { get; set; }
        public string PhoneBarUnconditionalNumber { get; set; }
        public bool PhoneBarNoReply { get; set; }
        public string PhoneBarNoReplyNumber { get; set; }
        public bool PhoneBarBusy { get; set; }
        public string PhoneBarBusyNumber { get; set; }
        public bool PhoneBarDnd { get; set; }
        public string UserPic { get; set; }
        public bool UnansweredCallBadgeVisibileOption { get; set; }
        public bool PhoneBarShowOmniDesktop { get; set; }
        public bool PhonebarEnableDtmfTone { get; set; }
        public int PhonebarAutoAnswerDelay { get; set; }
        public bool LoginInPause { get; set; }
    }
}
