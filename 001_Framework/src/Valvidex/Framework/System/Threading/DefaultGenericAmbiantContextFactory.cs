/*
 * Builds a context value with a delegate supplied at construction and stores it in the ambient
 * accessor, so later code on the same flow reads it there. The delegate receives the factory
 * itself, and both constructor arguments are required.
 */
using System;
using Valvidex.Framework.System.Threading;

namespace Valvidex.Framework.System.Threading
{
    /// <summary>
    /// Implementation d'une factory par défaut.
    /// </summary>
    public abstract class DefaultGenericAmbiantContextFactory<T> : IGenericAmbientContextFactory<T>
        where T : class
    {
        private readonly IGenericAmbientContextAccessor<T> genericAmbientContextAccessor;

        private readonly Func<DefaultGenericAmbiantContextFactory<T>, T> createContextValueFunction;

        public DefaultGenericAmbiantContextFactory(IGenericAmbientContextAccessor<T> genericAmbientContextAccessor,
            Func<DefaultGenericAmbiantContextFactory<T>, T> createContextValueFunction)
        {
            this.genericAmbientContextAccessor = genericAmbientContextAccessor ?? throw new ArgumentNullException(nameof(genericAmbientContextAccessor));
            this.createContextValueFunction = createContextValueFunction ?? throw new ArgumentNullException(nameof(createContextValueFunction));
        }

        public T Create()
        {
            T contextValue = createContextValueFunction(this);
            // The value is stored before it is returned, so it is already ambient when Create
            // returns. A second call replaces it for the current flow.
            genericAmbientContextAccessor.ContextValue = contextValue;
            return contextValue;
        }
    }
}
