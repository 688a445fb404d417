using Sipek.Common;
using System.Collections.Generic;

namespace PhoneBar.Model
{
    /// <summary>
    /// Classe <c>Phone</c>, usada para setar os dados para configuração da biblioteca Sipek
    /// </summary>
    public class Phone : IConfiguratorInterface
    {
        /// <summary>
        /// Holds exactly the one account given to the constructor; DefaultAccountIndex 0 points at
        /// it.
        /// </summary>
        private List<IAccount> _acclist = new List<IAccount>();

        /// <summary>
        /// Obtém construtor da classe Phone
        /// </summary>
        public Phone(Account account)
        {
            _acclist.Add(account);
        }

        /// <summary>
        /// Flag para auto-answer, quando a chamada for <c>inbound</c> ela atender a chamada de forma automática
        /// </summary>
        public bool AAFlag { get; set; }

        /// <summary>
        /// Lista de contas SIP, usada para o acesso ao servidor
        /// </summary>
        public List<IAccount> Accounts
        {
            get { return _acclist; }
        }

        /// <summary>
        /// Flag para o desvio de chamada
        /// </summary>
        public bool CFBFlag { get; set; }

        /// <summary>
        /// Nº para o desvio de chamada
        /// </summary>
        public string CFBNumber { get; set; }

        /// <summary>
        /// flag para transferência de chamada
        /// </summary>
        public bool CFNRFlag { get; set; }

        /// <summary>
        /// Nº para transferência de chamada
        /// </summary>
        public string CFNRNumber { get; set; }

        /// <summary>
        /// Flag for the unconditional forward number CFUNumber.
        /// </summary>
        public bool CFUFlag { get; set; }

        public string CFUNumber { get; set; }

        /// <summary>
        /// Obtém o codec disponível na biblioteca Sipek
        /// Verifique antes de adiconar outro codec na lista de retorno
        /// </summary>
        public List<string> CodecList
        {
            // A new list is built on each read and the setter ignores its value, so the codec set
            // can only be changed here, in the order PCMU, PCMA, GSM, all at 8000 Hz.
            get
            {
                return new List<string>
            {
				"PCMU/8000",
				"PCMA/8000",
				"GSM/8000"
			};
            }
            set { }
        }

        /// <summary>
        /// Flag para Não Pertube
        /// </summary>
        public bool DNDFlag { get; set; }

        /// <summary>
        /// Indice da conta SIP padrão na lista de acessos
        /// </summary>
        public int DefaultAccountIndex { get { return 0; } }

        /// <summary>
        /// Always reports that a real configuration is present.
        /// </summary>
        public bool IsNull { get { return false; } }

        /// <summary>
        /// Reads as disabled; setting it logs and throws NotSupportedException.
        /// </summary>
        public bool PublishEnabled { get { return false; } set { App.Logger.Info("PublishEnabled"); throw new System.NotSupportedException(); } }

        /// <summary>
        /// Defaults to 5060; the setter logs each change.
        /// </summary>
        int _sipPort = 5060;

        /// <summary>
        /// Porta para o acesso SIP
        /// </summary>
        public int SIPPort { get { return _sipPort; } set { App.Logger.Info("SIPPort"); _sipPort = value; } }

        /// <summary>
        /// Salva os dados na classe <c>Phone</c>, atualmente não implementado
        /// </summary>
        public void Save()
        {
            // Only logs; nothing is persisted.
            App.Logger.Info("Save Phone");
        }
    }
}
