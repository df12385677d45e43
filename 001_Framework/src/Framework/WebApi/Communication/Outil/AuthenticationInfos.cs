/*
 * Carries an authentication issuer and audience as two plain strings.
 */
namespace Framework.WebApi.Communication.Outil
{
    public class AuthenticationInfos
    {
        public string Issuer { get; set; }
        public string Audience { get; set; }
    }
}
