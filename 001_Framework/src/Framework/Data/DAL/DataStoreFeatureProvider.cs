using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.ApplicationParts;

namespace Framework.Data.DAL
{
    /// <summary>
    /// Fournisseur permettant de gérer les DataStores essentiels au fonctionnement des DataStores
    /// </summary>
    public class DataStoreFeatureProvider : IApplicationFeatureProvider<DataStoreFeature>
    {
        /// <summary>
        /// Interfaces whose name ends with this suffix are taken as the contract a DataStore class
        /// is registered under.
        /// </summary>
        private const string DataStoreTypeNameSuffix = "DataStore";

        /// <summary>
        /// Permet de mettre à jour la caractéristique
        /// </summary>
        /// <param name="parts">Liste des parties applicatives</param>
        /// <param name="feature">Caractéristique</param>
        public void PopulateFeature(IEnumerable<ApplicationPart> parts, DataStoreFeature feature)
        {
            // Only parts that expose types can contribute DataStores; other application parts are
            // skipped.
            foreach (var parFournisseurTypeIntegre in parts.OfType<IApplicationPartTypeProvider>())
            {
                foreach (var type in parFournisseurTypeIntegre.Types)
                {
                    // A class with no matching interface still passes IsDataStore but is not
                    // registered. When several classes implement the same interface, the first one
                    // found wins and later ones are ignored.
                    if (IsDataStore(type, out var typeInterface)
                        && typeInterface != null
                        && !feature.DataStores.ContainsKey(typeInterface))
                    {
                        feature.DataStores.Add(typeInterface, type);
                    }
                }
            }
        }

        /// <summary>
        /// Méthode permettant de vérifier le type par rapport à la contrainte des DataStores
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="typeInterface"></param>
        /// <returns>True si le typeInfo est un DataStore</returns>
        protected virtual bool IsDataStore(TypeInfo typeInfo, out TypeInfo typeInterface)
        {
            // Set first so every early return leaves the out value null.
            typeInterface = null;
            if (!typeInfo.IsClass)
            {
                return false;
            }

            if (typeInfo.IsAbstract)
            {
                return false;
            }

            if (!typeInfo.IsPublic)
            {
                return false;
            }

            // Open generic types cannot be instantiated, so they are never registered.
            if (typeInfo.ContainsGenericParameters)
            {
                return false;
            }

            if (!typeInfo.IsSubclassOf(typeof(DataStoreBase)))
            {
                return false;
            }

            // The first interface that matches either the name suffix or the attribute is used, so
            // the order of GetInterfaces decides when several match. This can be null even though
            // the method returns true.
            typeInterface = typeInfo.GetInterfaces().FirstOrDefault(i =>
                                i.Name.EndsWith(DataStoreTypeNameSuffix, System.StringComparison.Ordinal)
                                || i.GetCustomAttribute<DataStoreAttribute>() != null)?.GetTypeInfo();

            return true;
        }

    }
}
