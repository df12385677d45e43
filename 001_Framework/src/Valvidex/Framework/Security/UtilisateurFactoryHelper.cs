/*
 * Builds the fixed batch identity: the suffix is appended to batch_user\, so "Import" gives
 * batch_user\Import, with role Batch and empty tenant.
 */
using System;
using Framework.Security.Base;

namespace Valvidex.Framework.Security
{
    public static class UtilisateurFactoryHelper
    {
        public static Utilisateur CreateBatchUser(string suffixName)
            => new Utilisateur
            {
                Name = @"batch_user\" + suffixName,
                Email = "batch_user@company.example",
                Role = "Batch",
                IdTenant = string.Empty,
                GuidTenant = Guid.Empty
            };
    }
}
