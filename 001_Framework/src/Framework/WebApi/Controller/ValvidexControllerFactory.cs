/*
 * MVC calls CreateController for each controller it needs. The base factory builds the instance
 * through the injected activator and property activators. Only then are the two session properties
 * copied from the injected accessor.
 */
using Framework.Asp.Controller;
using Framework.Session;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Internal;
using System.Collections.Generic;

namespace Framework.WebApi.Controller
{
    /// <summary>
    /// Hands the current session's user and application context to each ValvidexController right
    /// after MVC creates it, before any action runs.
    /// </summary>
    public class ValvidexControllerFactory : DefaultControllerFactory
    {
        private readonly IValvidexSessionAccessor valvidexSessionAccessor;

        public ValvidexControllerFactory(IControllerActivator controllerActivator, IEnumerable<IControllerPropertyActivator> propertyActivators, IValvidexSessionAccessor valvidexSessionAccessor)
            : base(controllerActivator, propertyActivators)
        {
            this.valvidexSessionAccessor = valvidexSessionAccessor;
        }

        public override object CreateController(ControllerContext context)
        {
            object controller = base.CreateController(context);
            // Controllers that do not derive from ValvidexController are returned untouched.
            if (controller is ValvidexController valvidexController)
            {
                // The accessor is read on every creation, so each controller receives the user and
                // context current at that moment.
                valvidexController.UtilisateurSession = valvidexSessionAccessor.UtilisateurCourant;
                valvidexController.ContexteApplicationSession = valvidexSessionAccessor.ContexteCourant;
            }
            return controller;
        }
    }
}
