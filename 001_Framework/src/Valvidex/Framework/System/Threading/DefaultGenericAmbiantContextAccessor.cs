/*
 * Keeps one ambient value per async flow in a static AsyncLocal, one for each closed type T and
 * shared by all its accessors. A value that is set flows to later awaited or started work, but not
 * back to callers.
 */
using System.Threading;

namespace Valvidex.Framework.System.Threading
{
    /// <summary>
    /// Implementation d'un accessor par défaut.
    /// </summary>
    public abstract class DefaultGenericAmbiantContextAccessor<T> : IGenericAmbientContextAccessor<T>
        where T : class
    {
        private static AsyncLocal<T> contexteValue = new AsyncLocal<T>();

        public T ContextValue
        {
            get => contexteValue.Value;
            set => contexteValue.Value = value;
        }

        protected DefaultGenericAmbiantContextAccessor()
        {

        }
    }
}
