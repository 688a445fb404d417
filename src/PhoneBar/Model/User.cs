namespace PhoneBar.Model
{
    /// <summary>
    /// Entidade <c>User</c>, usada para os usuários vindos do servidor (membros das filas, agent logado)
    /// </summary>
    public class User
    {
        /// <summary>
        /// Id do usuário
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Toca o tom do dígito DTMF enviado pela API remota
        /// </summary>
        public bool phonebarEnableDtmfTone { get; set; }
    }
}
