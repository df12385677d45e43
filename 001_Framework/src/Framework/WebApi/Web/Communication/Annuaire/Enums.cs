/*
 * Enumerations for classifying a service by origin, by technology (REST or SOAP) and by transport
 * type.
 */
namespace Framework.WebApi.Web.Communication.Annuaire
{
    public enum OrigineServiceEnum
    {
        VALVIDEX,
        Groupe,
        Externe,
    }
    public enum TechnologieServiceEnum
    {
        REST,
        SOAP,
    }
    public enum TypeTransportEnum
    {
        /// <summary>
        /// NotSet is the first member, so it is the default value of an unassigned
        /// TypeTransportEnum.
        /// </summary>
        NotSet,
        Tcp,
        Memoire,
        TestServer,
        Unix
    }
}
