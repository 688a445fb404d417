using System;

namespace Solbemex.Model
{
    /// <summary>
    /// Entidade de <c>Agent</c>, usada para as operação do agent
    /// </summary>
    public class Agent : IEquatable<Agent>
    {
        /// <summary>
        /// Id do agent (user no Asterisk)
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Ramal do agent
        /// </summary>
        public int accountcode { get; set; }

        /// <summary>
        /// Nome do agent
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Email do agent
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// Estado no Asterisk (Available, Unavailable, Busy)
        /// </summary>
        public string state { get; set; }

        /// <summary>
        /// Time value of the current state as sent by the server; its unit is not set here.
        /// </summary>
        public long stateTime { get; set; }

        /// <summary>
        /// Status customizado
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// Localização atual
        /// </summary>
        public string address { get; set; }

        public AsteriskStatusEnum AsteriskState
        {
            get
            {
                // Parsed on every read from the upper-cased state text. A null state or a name
                // missing from AsteriskStatusEnum throws.
                return (AsteriskStatusEnum)Enum.Parse(typeof(AsteriskStatusEnum), this.state.ToUpper());
            }
        }

        #region Equals stuff
        /// <summary>
        /// Agents are equal when their ids match; the other fields are ignored.
        /// </summary>
        public bool Equals(Agent other)
        {
            return id == other.id;
        }
        #endregion Equals stuff
    }
}
