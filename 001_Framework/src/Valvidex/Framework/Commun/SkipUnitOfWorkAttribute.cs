using System;

namespace Valvidex.Framework.Commun
{
    /// <summary>
    /// Attribut qui sera placé sur les controller.
    /// Ils permet d'empécher l'execution du middleware <see cref="DbMvcMiddleware" />
    /// qui va gérer l'appel à la méthode SaveChangeAsync
    /// </summary>
    public class SkipUnitOfWorkAttribute : Attribute
    {
        public SkipUnitOfWorkAttribute(){}
    }
}
