namespace PhoneBar.Model
{
    /// <summary>
    /// Entidade <c>Auth</c>, usada para receber do servidor os dados do token após fazer a autenticação (login)
    /// </summary>
    public class Auth
    {

        /// <summary>
        /// Token de autenticação, deve ser passado no body da requisição
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// Id do usuário / Agent 
        /// </summary>
        public int userId { get; set; }
    }
}
