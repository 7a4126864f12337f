/*
 * Lazily builds one service provider, registering PluginResolver as the IPluginResolver singleton
 * on the first read and returning that same cached provider on every later read.
 */
using Torritix.SupportAssist.Client.ServiceRegistry;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Torritix.SupportAssist.Client.Plugin.TechnicianToolkit
{
    public static class DependencyResolver
    {
        private static readonly object _syncObject = new object();

        private static IServiceProvider _serviceProvider;

        private static ServiceCollection ServiceRegistryCollections { get; set; } = new ServiceCollection();

        public static IServiceProvider ServiceProvider
        {
            get
            {
                // The lock keeps two concurrent first reads from each registering the resolver and
                // building separate providers.
                lock (_syncObject)
                {
                    if (_serviceProvider is not null)
                    {
                        return _serviceProvider;
                    }

                    ServiceRegistryCollections.AddSingleton<IPluginResolver, PluginResolver>();
                    _serviceProvider = ServiceRegistryCollections.BuildServiceProvider();
                    return _serviceProvider;
                }
            }
        }
    }
}
