/*
 * Key and value pair used to build outgoing HTTP request headers.
 */
namespace Framework.Commun.Web.Communication.Outil
{
    public class HttpHeader
    {
        public string Cle { get; set; }

        public string Valeur { get; set; }
    }
}
