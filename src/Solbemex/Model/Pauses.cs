using PhoneBar.MotionAPI.Interfaces;
using System.Collections.Generic;

namespace Solbemex.Model
{
    /// <summary>
    /// Entidade <c>Pauses</c>, usada para a loja as pausas retornadas do servidor
    /// </summary>
    public class Pauses
    {
        /// <summary>
        /// Lista de objeto da classe <c>Pause</c>
        /// </summary>
        public List<Pause> rows { get; set; }
        /// <summary>
        /// Numero de linhas retornadas
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// Obtém o construtor da classe <c>Pauses</c>
        /// </summary>
        public Pauses()
        {
            // Starts with an empty list, so rows is not null even when the server sends no pauses.
            count = 0;
            rows = new List<Pause>();
        }
    }

    /// <summary>
    /// Entidade <c>Pause</c>, usada para as operação da pausa
    /// </summary>
    public class Pause : IInfoPauseResponse
    {

        /// <summary>
        /// Id da pausa
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Nome da pausa
        /// </summary>
        public string Name { get; set; }
    }
}
