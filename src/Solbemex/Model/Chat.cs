namespace Solbemex.Model
{
    /// <summary>
    /// Entidade <c>Chat</c>, usada para operar o chat
    /// </summary>
    public class Chat
    {
        /// <summary>
        /// Id do usuário remetente
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Id da conversa
        /// </summary>
        public string uniqueid { get; set; }

        /// <summary>
        /// Sort value received from the server, kept as text.
        /// </summary>
        public string sorting { get; set; }

        /// <summary>
        /// Tempo de timeslot
        /// </summary>
        public int timeslot { get; set; }

        /// <summary>
        /// Data de envio da mensagem
        /// </summary>
        public string createdAt { get; set; }

        /// <summary>
        /// Data de atualização
        /// </summary>
        public string updatedAt { get; set; }
    }

    /// <summary>
    /// Entidade <c>Message</c>, usada para operar o texto da mensagem
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Status da mensagem 200 Ok | 403 Erro
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Código do erro da mensagem
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Log da mensagem
        /// </summary>
        public string Description { get; set; }
    }
}
