namespace Framework.Session
{
    using Valvidex.Framework.System.Threading;
    /// <summary>
    /// Classes d'accession au ContexteApplicatif courant à l'aide du DefautGenericAmbiamtContextAccessor
    /// </summary>
    public class DefaultContexteApplicatifAccessor : DefaultGenericAmbiantContextAccessor<ContexteApplicatif>, IGenericAmbientContextAccessor<ContexteApplicatif>
    {
    }
}
