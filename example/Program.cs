// Does the agent's part: starts the plug-in and stops it on DisposeTechnicianToolkit.
using System;
using System.Threading.Tasks;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.Plugin.TechnicianToolkit;

// Only the first command-line argument is kept, under TTKArgs, which is the key the tests set to
// supply the diagnostics link.
var agent = new Agent();
if (args.Length > 0)
{
    agent.DynamicValues["TTKArgs"] = args[0];
}
var disposed = new TaskCompletionSource();
// The handler is attached before the plug-in starts, so a DisposeTechnicianToolkit raised during
// start is still seen.
agent.EventRaised += (eventName, sender, eventArgs) =>
{
    Console.WriteLine("Event: " + eventName);
    if (eventName == "DisposeTechnicianToolkit")
    {
        disposed.SetResult();
    }
};

var plugin = new TechnicianToolkit(agent);
var info = plugin.GetAgentPluginInfo();
Console.WriteLine($"{info.PluginName} {info.PluginVersion} {info.PluginGuid}, service type {await plugin.GetServiceTypeAsync()}");
plugin.OnStartPlugin();
// This waits for the dispose event; without it, OnStopPlugin would run right after start.
await disposed.Task;
plugin.OnStopPlugin();
