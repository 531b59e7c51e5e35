/*
 * Carries the access token that Autenticar reads from the authentication response.
 */
namespace PDV.Data.Domain.Dto
{
    public class AutenticacaoResultDto
    {
        public string AccessToken { get; set; }
    }
}
