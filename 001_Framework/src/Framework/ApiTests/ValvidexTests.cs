using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Framework.ApiTests
{
    /// <summary>
    /// Base des classes de test MSTest de Valvidex : le contexte du test et la lecture des attributs.
    /// </summary>
    public abstract class ValvidexTests
    {
        public TestContext TestContext { get; set; }

        public static void ClassInitialize(TestContext testContext)
        {
        }

        public static void ClassCleanup()
        {
        }

        /// <summary>
        /// Ajoute aux attributs trouvés ceux de type T portés par la classe (ClassAttr) et par ses méthodes.
        /// </summary>
        public static IEnumerable<InfoReflectionAttribute<T>> AnalyzeAttributs<T>(Type type, List<InfoReflectionAttribute<T>> attributsTrouves)
            where T : Attribute
        {
            foreach (var attribut in type.GetCustomAttributes<T>(true))
            {
                attributsTrouves.Add(new InfoReflectionAttribute<T> { Attr = attribut, ClassAttr = true });
            }
            foreach (var methode in type.GetMethods())
            {
                foreach (var attribut in methode.GetCustomAttributes<T>(true))
                {
                    attributsTrouves.Add(new InfoReflectionAttribute<T> { Attr = attribut, ClassAttr = false });
                }
            }
            return attributsTrouves;
        }
    }

    /// <summary>
    /// Un attribut trouvé par réflexion.
    /// </summary>
    public class InfoReflectionAttribute<T>
    {
        public T Attr { get; set; }

        /// <summary>
        /// Vrai si l'attribut est porté par la classe, faux s'il l'est par une méthode.
        /// </summary>
        public bool ClassAttr { get; set; }
    }
}
