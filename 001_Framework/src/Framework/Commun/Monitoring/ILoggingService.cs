namespace Framework.Commun.Monitoring
{
    /// <summary>
    /// Service de log historique de Valvidex ; préférer ILogger.
    /// </summary>
    public interface ILoggingService
    {
        void LoguerErreur(string message);

        void LoguerInformation(string message);

        void LoguerAvertissement(string message);
    }
}
