/*
 * MVC action filter that wraps each controller action in a transaction scope, unless the
 * controller class carries SkipUnitOfWorkAttribute. The scope commits only when the action ends
 * without an exception.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Valvidex.Framework.Commun;

namespace Framework.Commun
{
    public class UnitOfWorkFilter : IAsyncActionFilter
    {
        /// <inheritdoc/>
        /// <exception cref="MauvaiseUtilisationFramewokException">
        /// Relançée quand une TransactionScope est déjà active avec un niveau d'isolation incompatible.
        /// </exception>
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // The cast requires every filtered action to come from a controller.
            var actionDescriptor = (ControllerActionDescriptor)context.ActionDescriptor;
            // Only attributes on the controller class are checked, not attributes on the action
            // method.
            var hasSkipUowAttribute = actionDescriptor.ControllerTypeInfo.CustomAttributes.Any(a => a.AttributeType == typeof(SkipUnitOfWorkAttribute));

            if (hasSkipUowAttribute)
            {
                await next().ConfigureAwait(false);
            }
            else
            {
                using (var ts = UnitOfWorkHelper.ObtenirInstanceTransactionScopeInternal())
                {
                    ActionExecutedContext result = await next().ConfigureAwait(false);
                    // An exception leaves the scope uncompleted, so disposing it rolls the
                    // transaction back.
                    if (result.Exception == null)
                    {
                        ts.Complete();
                    }
                }
            }
        }
    }
}
