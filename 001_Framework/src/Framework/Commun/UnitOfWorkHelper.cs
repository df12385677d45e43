using System;
using System.Transactions;
using Valvidex.Framework.Commun;

namespace Framework.Commun
{

    /// <summary>
    /// UowHelper pour gérer des modes transactionnels spécifiques
    /// </summary>
    public static class UnitOfWorkHelper
    {
        /// <summary>
        /// Reuses the isolation level of any ambient transaction so that nesting does not fail on a
        /// level mismatch. With no ambient transaction, ReadCommitted is used.
        /// </summary>
        internal static TransactionScope ObtenirInstanceTransactionScopeInternal()
        {
            var transactionCourante = Transaction.Current;
            var isolationLvl =
                transactionCourante != null
                    ? transactionCourante.IsolationLevel
                    : IsolationLevel.ReadCommitted;

            return
                ObtenirInstanceTransactionScope(false, isolationLvl);
        }

        /// <summary>
        /// <para>
        /// Instancier cette classe permet supporter des threads asynchrones s'exécutant hors du scope d'une transaction ambiante après
        /// redescente au niveau DAL.
        /// </para>
        /// </summary>
        /// <exception cref="MauvaiseUtilisationFramewokException">
        /// Levée quand une TransactionScope est déjà active avec un niveau d'isolation incompatible.</exception>
        public static TransactionScope ObtenirInstanceTransactionScope(bool forcerNouvelleTransaction, IsolationLevel niveauIsolation = IsolationLevel.ReadCommitted)
        {
            try
            {
                // The maximum timeout stops long actions from being aborted by the default scope
                // timeout.
                var transactionOptions = new TransactionOptions
                {
                    IsolationLevel = niveauIsolation,
                    Timeout = TransactionManager.MaximumTimeout
                };

                // Async flow must be enabled so the ambient transaction follows awaits. Without
                // it, code after an await runs outside the scope.
                return new TransactionScope(
                       forcerNouvelleTransaction ? TransactionScopeOption.RequiresNew : TransactionScopeOption.Required,
                       transactionOptions,
                       TransactionScopeAsyncFlowOption.Enabled
               );
            }
            catch (ArgumentException ex)
            {
                // TransactionScope raises ArgumentException when the requested isolation differs
                // from the ambient one; that case is reported as misuse of the framework.
                throw new MauvaiseUtilisationFramewokException(
                    "Impossible d'imbriquer deux TransactionScope avec des niveaux d'isolation différents.", ex);
            }
        }
    }
}
