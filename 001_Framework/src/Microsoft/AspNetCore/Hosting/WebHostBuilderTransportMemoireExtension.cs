/*************************************************************************************************************
 * Fonctionnalité: Le but est d'enregistrer un transport qui va gérer la communication via 2 canaux en memoire
 *                 Implémentation de l'interface : Microsoft.AspNetCore.Server.Kestrel.Transport.Abstractions.Internal.ITransportFactory
 *                 Pour ce faire, nous allons créer une classe : TransportMemoireFactory
 *                 Que l'on va brancher sur le AggregationTransportFactory
 *                 Ce dernier, permet d'embarquer dans la création du transport tous un autre transport
 *                 existant par composition d'un type générique
 *                 Dans notre cas le transport en memoire va contenir en interne le transport existant de kestrel
 * *****************/

using System;
using System.Linq;
using Framework.Asp.Kestrel.Transport;
using Microsoft.AspNetCore.Server.Kestrel.Transport.Abstractions.Internal;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.AspNetCore.Hosting
{
    public static class WebHostBuilderTransportMemoireExtension
    {
        public static IWebHostBuilder UseAggregationTransports<T>(this IWebHostBuilder hostBuilder)
            where T : ITransportFactory
        {
            return hostBuilder.ConfigureServices(services =>
            {
                // Only the first ITransportFactory registration is taken, so the transport
                // registered earliest becomes the inner one. Registrations that name a factory or
                // an instance give a null ImplementationType and end up in the exception below.
                var typeTransportFactoryImpl = services.FirstOrDefault(i =>
                        i.ServiceType == typeof(ITransportFactory))?
                    .ImplementationType;

                if (typeTransportFactoryImpl == null)
                {
                    throw new InvalidOperationException(
                        $"En théorie on devrait toujours avec une classe " +
                        $"qui répond à l'interface :'{nameof(ITransportFactory)}'");
                }

                // The inner transport and T are each registered under their own concrete type, so
                // the aggregation factory can receive both through its constructor.
                services.AddSingleton(typeTransportFactoryImpl, typeTransportFactoryImpl);
                services.AddSingleton(typeof(T), typeof(T));
                var type = typeof(AggregationTransportFactory<,>)
                    .MakeGenericType(typeTransportFactoryImpl, typeof(T));
                // Added after the existing registration, so the aggregation factory is the last
                // ITransportFactory and wins when a single one is resolved.
                services.AddSingleton(typeof(ITransportFactory), type);
            });
        }

        /// <summary>
        /// The pairing token is read from the "TOKEN" host setting and stored in a static, so every
        /// TransportMemoireFactory in the process shares one value.
        /// </summary>
        public static IWebHostBuilder UseTransportMemoire(this IWebHostBuilder hostBuilder)
        {
            TransportMemoireFactory.PairingToken = hostBuilder.GetSetting("TOKEN");
            return UseAggregationTransports<TransportMemoireFactory>(hostBuilder);
        }
    }
}
