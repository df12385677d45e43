namespace Valvidex.Framework.System.Threading
{
    /// <summary>
    /// Valeur ambiante (par flux asynchrone) d'un type.
    /// </summary>
    public interface IGenericAmbientContextAccessor<T>
    {
        T ContextValue { get; set; }
    }

    /// <summary>
    /// Crée la valeur ambiante d'un type et la range dans son accesseur.
    /// </summary>
    public interface IGenericAmbientContextFactory<T>
    {
        T Create();
    }
}
