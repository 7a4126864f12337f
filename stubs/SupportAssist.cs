// Stand-in for the client agent's libraries, which no registry serves.
using System;
using System.Linq;
using System.Threading.Tasks;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.DomainModel
{
    public enum EServiceType
    {
        Core,
        Plugin
    }

    public class AgentPluginInfo
    {
        public string PluginName { get; set; }
        public Guid PluginGuid { get; set; }
        public string PluginVersion { get; set; }
        public string PluginDescription { get; set; }
        public string PluginApiVersion { get; set; }
        public bool PluginEnabled { get; set; }
    }
}

namespace Torritix.SupportAssist.Client.AgentContracts
{
    public interface ITechnicianToolkit
    {
        AgentPluginInfo GetAgentPluginInfo();
        void OnStartPlugin();
        void OnStopPlugin();
        Task<EServiceType> GetServiceTypeAsync();
    }

    public interface IUIPlugin
    {
        Task RunHardwareDiagnosticsAsync(string link, string correlationId);
    }

    public class UIPlugin : IUIPlugin
    {
        public UIPlugin(IAgent agent)
        {
        }

        public Task RunHardwareDiagnosticsAsync(string link, string correlationId)
        {
            Console.WriteLine($"UIPlugin: hardware diagnostics for link '{link}', correlation id {correlationId}");
            return Task.CompletedTask;
        }
    }
}

namespace Torritix.SupportAssist.Client.Logger
{
    public interface ILogger
    {
        void Info(string message);
        void Error(string message, Exception exception);
    }

    public static class LogManager
    {
        public static ILogger GetLogger(Type type, string name)
        {
            return new ConsoleLogger(type);
        }

        private record ConsoleLogger(Type Type) : ILogger
        {
            public void Info(string message) => Console.WriteLine($"{Type.Name}: {message}");
            public void Error(string message, Exception exception) => Console.WriteLine($"{Type.Name}: {message} {exception}");
        }
    }
}

namespace Torritix.SupportAssist.Client.ServiceRegistry
{
    public interface IPluginResolver
    {
        object GetExternalPlugin(IAgent agent, Type interfaceType, EServiceType serviceType);
    }

    public class PluginResolver : IPluginResolver
    {
        public object GetExternalPlugin(IAgent agent, Type interfaceType, EServiceType serviceType)
        {
            var pluginType = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .SelectMany(assembly => assembly.GetExportedTypes())
                .First(type => type.IsClass && !type.IsAbstract && interfaceType.IsAssignableFrom(type));
            return Activator.CreateInstance(pluginType, agent);
        }
    }
}
