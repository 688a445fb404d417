namespace Solbemex.Model
{
    /// <summary>
    /// Names must match the upper-cased type text from the server, because EQueueType parses it by
    /// name.
    /// </summary>
    public enum QueueTypeEnum
    {
        UNMANAGED,
        UNIFIED,
        GRUPHOLD,
        ATTHUNTING
    }

    /// <summary>
    /// Entidade <c>Queue</c>, usada para operar os dados vindos do servidor (agent atual)
    /// </summary>
    public class Queue
    {
        private QueueTypeEnum _eQueueType;
        /// <summary>
        /// Id da fila
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Nome da fila
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Tipo da fila, separados por valores unicos
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// Numero de usuários aguardando
        /// </summary>
        public int waiting { get; set; }
        /// <summary>
        /// Numero de usuários em chamada com a fila
        /// </summary>
        public int talking { get; set; }
        /// <summary>
        /// Numero de chamadas na fila
        /// </summary>
        public int total { get; set; }
        /// <summary>
        /// Numero de chamadas atendidas
        /// </summary>
        public int answered { get; set; }
        /// <summary>
        /// Quantidade de duração das chamadas da fila
        /// </summary>
        public int sumDuration { get; set; }
        /// <summary>
        /// Quantidade de Hold da fila
        /// </summary>
        public int sumHoldTime { get; set; }
        /// <summary>
        /// Billable total for the queue, as sent by the server.
        /// </summary>
        public int sumBillable { get; set; }
        /// <summary>
        /// Número de fila Unmanaged (usuários em chamado sem estar em fila)
        /// </summary>
        public int unmanaged { get; set; }
        /// <summary>
        /// Tipo da fila atividada
        /// </summary>
        public QueueTypeEnum EQueueType
        {
            get
            {
                string queueType = (this.type ?? string.Empty).ToUpper();
                // UNMANAGED is the field's default, so the type is parsed again on every read
                // until it resolves to another value; a queue really of type UNMANAGED is
                // re-parsed each time.
                if (_eQueueType == QueueTypeEnum.UNMANAGED)
                {
                    // A null or empty type becomes an empty string, and Enum.Parse throws for it,
                    // as it does for any name not in QueueTypeEnum.
                    _eQueueType = (QueueTypeEnum)System.Enum.Parse(typeof(QueueTypeEnum), queueType);
                }
                return _eQueueType;
            }
        }
    }
}
