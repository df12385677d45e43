/*
 * Scans the assemblies returned by GetNotMicrosoftOrSystemAssemblies for ValvidexController
 * subclasses that carry NomServiceAttribute. Each one is registered in the service directory as an
 * in-memory REST service whose relative URI is its service name.
 */
namespace Framework.Asp.Web.Communication.Annuaire
{
    using System;
    using System.Linq;
    using System.Reflection;

    using Framework.Asp.Controller;
    using Framework.WebApi.Web.Communication.Annuaire;

    /// <summary>
    /// Permet de charger les services des assemblys qui sont dans le répertoire de l'application
    /// </summary>
    public static class AnnuaireServiceExtension
    {
        public static void UpdateServicesEnMemoire(this IAnnuaireServices annuaireServices)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetNotMicrosoftOrSystemAssemblies().ToArray())
            {
                // Types whose dependencies cannot be loaded are left out; the others are scanned.
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    // The base controller itself is excluded; the alias VALVIDEXController passes
                    // this test but has no NomServiceAttribute, so it is not registered.
                    if (typeof(ValvidexController).IsAssignableFrom(type) && type != typeof(ValvidexController))
                    {
                        try
                        {
                            // The attribute is declared with Inherited = false, so a subclass of a
                            // named controller needs its own attribute to be registered.
                            NomServiceAttribute attribute = type.GetCustomAttribute<NomServiceAttribute>();

                            if (attribute != null)
                            {
                                string nomService = attribute.NomService();

                                // A name of Factures gives the relative URI Factures. Any
                                // exception thrown while reading the attribute or registering it
                                // is caught, and only that type is skipped.
                                annuaireServices.InscrireService(nomService, new Uri(nomService, UriKind.Relative), OrigineServiceEnum.VALVIDEX, TypeTransportEnum.Memoire, TechnologieServiceEnum.REST, null);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }
}
