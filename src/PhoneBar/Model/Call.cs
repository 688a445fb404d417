using System;
using Sipek.Common;

namespace PhoneBar.Model
{
    /// <summary>
    /// Entidade <c>Call</c>, cópia de uma chamada da biblioteca Sipek para a API remota e as janelas
    /// </summary>
    public class Call
    {
        public string CallingName { get; set; }
        public string CallingNumber { get; set; }
        public TimeSpan Duration { get; set; }
        public TimeSpan ActiveDuration { get; set; }
        public int Session { get; set; }
        public bool IsNull { get; set; }
        public EStateId StateId { get; set; }
        public bool Is3Pty { get; set; }
        public bool IsHeld { get; set; }
        public bool Incoming { get; set; }
        public string Codec { get; set; }
    }
}
