using PhoneBar.MotionAPI.Interfaces;

namespace PhoneBar.Model
{
    /// <summary>
    /// Entidade <c>MotionSipInformation</c>, usada para informar os dados gerais da biblioteca SIP API
    /// </summary>
    public class MotionSipInformation : ISipInformation
    {
        private bool _autoAnswer;
        private int _expirationTimeSec;
        private int _port;

        /// <summary>
        /// Que segue o padrão da interface <see cref="ISipInformation"/>
        /// </summary>
        public bool AutoAnswer
        {
            get { return _autoAnswer; }
            set { _autoAnswer = value; }
        }
        /// <summary>
        /// Que segue o padrão da interface <see cref="ISipInformation"/>
        /// </summary>
        public int ExpirationTimeSec
        {
            get { return _expirationTimeSec; }
            set { _expirationTimeSec = value; }
        }
        /// <summary>
        /// Que segue o padrão da interface <see cref="ISipInformation"/>
        /// </summary>
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// Obtém valores padrões para a biblioteca SIP API
        /// </summary>
        public MotionSipInformation()
        {
            // Defaults: SIP port 5060, registration expiry of 120 seconds and auto-answer off,
            // until the caller sets other values.
            Port = 5060;
            ExpirationTimeSec = 120;
            AutoAnswer = false;
        }
    }
}
