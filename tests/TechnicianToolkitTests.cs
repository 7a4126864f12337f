/*
 * Exercises the plug-in against the stub agent: its info and service type; that starting it runs
 * hardware diagnostics and then raises DisposeTechnicianToolkit with itself as sender; that a
 * failed lookup is logged and the event is still raised; and that the shared provider is built
 * once. xUnit creates a new class instance for each test, so each test gets a fresh Agent and
 * fresh captured console text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Plugin.TechnicianToolkit;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace TechnicianToolkitTests
{
    // TTKAgent is static, so every test that builds the plug-in stays in this class.
    public class TechnicianToolkitTests
    {
        private readonly Agent _agent = new Agent();
        private readonly StringWriter _output = new StringWriter();

        public TechnicianToolkitTests()
        {
            // Both the ConsoleLogger and UIPlugin stubs write to Console, so the assertions below
            // read their lines from this writer.
            Console.SetOut(_output);
        }

        [Fact]
        public void InfoMatchesThePluginAttribute()
        {
            var info = new TechnicianToolkit(_agent).GetAgentPluginInfo();
            var attribute = typeof(TechnicianToolkit).GetCustomAttribute<PluginAttribute>();

            // attribute.Id has to be a GUID string; new Guid throws a FormatException otherwise,
            // which fails the test.
            Assert.Equal(new Guid(attribute.Id), info.PluginGuid);
            Assert.Equal(attribute.Version, info.PluginVersion);
            Assert.True(info.PluginEnabled);
        }

        [Fact]
        public async Task ServiceTypeIsPlugin()
        {
            Assert.Equal(EServiceType.Plugin, await new TechnicianToolkit(_agent).GetServiceTypeAsync());
        }

        [Theory]
        [InlineData("https://example.test/diag?id=7")]
        [InlineData(null)]
        public async Task StartRunsDiagnosticsWithTheLinkThenRaisesDispose(string link)
        {
            // In the null case TTKArgs stays unset, so DynamicValueGet gives null, and the test
            // expects an empty link, as in "link ''".
            if (link is not null)
            {
                _agent.DynamicValues["TTKArgs"] = link;
            }
            var plugin = new TechnicianToolkit(_agent);
            var raised = new TaskCompletionSource<(string, object)>();
            _agent.EventRaised += (eventName, sender, args) => raised.SetResult((eventName, sender));

            plugin.OnStartPlugin();

            // The ten-second cap makes a dispose event that never comes fail the test instead of
            // hanging it.
            Assert.Equal(("DisposeTechnicianToolkit", (object)plugin), await raised.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            var output = _output.ToString();
            Assert.Contains("TechnicianToolkit: Agent Technician Tool Kit Plugin Started.", output);
            Assert.Contains($"link '{link ?? ""}', correlation id ", output);
            // Split takes the text after "correlation id ", and Trim drops the trailing newline;
            // Guid.Parse throws unless the id is a GUID.
            Guid.Parse(output.Split("correlation id ")[1].Trim());
        }

        [Fact]
        public async Task StartLogsAFailedLookupAndStillRaisesDispose()
        {
            var plugin = new TechnicianToolkit(_agent);
            // An empty provider resolves nothing, so start hits the NullReferenceException that
            // the test expects to see logged.
            TechnicianToolkit.DependencyContainer = new ServiceCollection().BuildServiceProvider();
            var raised = new TaskCompletionSource<string>();
            _agent.EventRaised += (eventName, sender, args) => raised.SetResult(eventName);

            plugin.OnStartPlugin();

            Assert.Equal("DisposeTechnicianToolkit", await raised.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Contains("Technician Tool Kit diagnostics failed. System.NullReferenceException", _output.ToString());
        }

        [Fact]
        public void StopLogs()
        {
            new TechnicianToolkit(_agent).OnStopPlugin();

            Assert.Contains("TechnicianToolkit: Stopping Agent started", _output.ToString());
        }

        [Fact]
        public void ServiceProviderIsBuiltOnceAndResolvesThePluginResolver()
        {
            var provider = DependencyResolver.ServiceProvider;

            Assert.Same(provider, DependencyResolver.ServiceProvider);
            // GetService returns null for a type that is not registered, so IsType also proves the
            // resolver is registered.
            Assert.IsType<PluginResolver>(provider.GetService(typeof(IPluginResolver)));
        }
    }
}
