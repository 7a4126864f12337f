/*
 * Registers a Windows-only plugin with the agent host, describing itself through attributes and
 * GetAgentPluginInfo. The constructor puts the agent and the shared service provider in static
 * properties, which ProcessRequest reads later. When the host starts the plugin, a background task
 * reads the TTKArgs dynamic value, resolves the core UI plugin through IPluginResolver and runs
 * hardware diagnostics with it under a new correlation id. It then raises an event that asks the
 * host to dispose this plugin.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace Torritix.SupportAssist.Client.Plugin.TechnicianToolkit
{
    [SupportedOSPlatform("windows")]
    [Plugin(PluginId, PluginName, Version = PluginVersion)]
    [Descriptor(Description = PluginDesc)]
    [Publisher(Name = PublisherCompany, Website = PublisherWebsite, Support = PublisherSupport)]
    [PublishedInterface(typeof(ITechnicianToolkit))]
    public partial class TechnicianToolkit : ITechnicianToolkit
    {
        private const string PluginName = "TechnicianToolkit Plugin";
        private const string PluginVersion = "1.0";
        private const string PluginId = "{c1460129-1a6a-42c8-bf25-ec431efe0a47}";
        private const string PluginDesc = "TechnicianToolkit Plugin";
        private const string PublisherCompany = "Torritix Inc.";
        private const string PublisherWebsite = "https://torritix.com";
        private const string PublisherSupport = "SupportAssist Client";
        private readonly ILogger Logger = LogManager.GetLogger(typeof(TechnicianToolkit), null);

        /// <summary>
        /// Static, so each new instance replaces the agent and provider seen by all instances.
        /// </summary>
        public static IAgent TTKAgent { get; set; }
        public static IServiceProvider DependencyContainer { get; set; }
        private const string TTKArgs = "TTKArgs";

        public TechnicianToolkit(IAgent agent)
        {
            TTKAgent = agent;
            // The first construction builds the provider; later ones get the cached one.
            DependencyContainer = DependencyResolver.ServiceProvider;
        }

        public AgentPluginInfo GetAgentPluginInfo()
        {
            return new AgentPluginInfo
            {
                PluginName = PluginName,
                PluginGuid = new Guid(PluginId),
                PluginVersion = PluginVersion,
                PluginDescription = PluginDesc,
                PluginApiVersion = PluginVersion,
                PluginEnabled = true
            };
        }

        public void OnStartPlugin()
        {
            Logger.Info(TTKAgent.ServiceName + " Technician Tool Kit Plugin Started.");
            // Runs on the thread pool so the host's start call returns without waiting for
            // diagnostics; ProcessRequest logs their failure itself.
            Task.Run(() => ProcessRequest());
        }

        public void OnStopPlugin()
        {
            // Only logs; a diagnostics run already in progress is not cancelled here.
            Logger.Info("Stopping " + TTKAgent.ServiceName + " started");
        }

        public Task<EServiceType> GetServiceTypeAsync()
        {
            // Wraps a constant in a task to satisfy the async signature; the result is always
            // Plugin.
            return Task.Run(() => EServiceType.Plugin);
        }

        private void ProcessRequest()
        {
            try
            {
                var urlFromCLI = TTKAgent.DynamicValueGet(TTKArgs);
                // If the resolved plugin is not an IUIPlugin, the as cast yields null, and the
                // call below then throws into the catch.
                var uiPlugin = DependencyContainer.GetService<IPluginResolver>().GetExternalPlugin(TTKAgent, typeof(IUIPlugin), EServiceType.Core) as IUIPlugin;
                var correlationId = Guid.NewGuid().ToString();
                // Blocks this worker thread until diagnostics finish, so the dispose event below is
                // raised only after the run completes or fails.
                uiPlugin.RunHardwareDiagnosticsAsync(Convert.ToString(urlFromCLI), correlationId).ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger.Error("Technician Tool Kit diagnostics failed.", ex);
            }

            // Built after the try/catch, so disposal is requested whether diagnostics succeeded or
            // threw.
            var disposeTtkArgs = new EventManagerArgs(null)
            {
                EventName = "DisposeTechnicianToolkit",
                Tag = "DisposeTechnicianToolkit"
            };

            // Raised on another pool task so ProcessRequest returns without waiting on the host's
            // event handlers.
            Task.Run(() =>
            {
                //Disposing the TTK after completing the Diagnostics
                TTKAgent.RaiseEvent("DisposeTechnicianToolkit", this, disposeTtkArgs, false);
            });
        }
    }
}
