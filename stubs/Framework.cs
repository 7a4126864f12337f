// Stand-in for the client agent's framework, which no registry serves.
using System;
using System.Collections.Generic;

namespace Torritix.Client.Framework.Common
{
    public class EventManagerArgs
    {
        public EventManagerArgs(object data)
        {
        }

        public string EventName { get; set; }
        public string Tag { get; set; }
    }
}

namespace Torritix.Client.Framework.Common.Annotations
{
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string id, string name)
        {
            Id = id;
        }

        public string Id { get; }
        public string Version { get; set; }
    }

    public class DescriptorAttribute : Attribute
    {
        public string Description { get; set; }
    }

    public class PublisherAttribute : Attribute
    {
        public string Name { get; set; }
        public string Website { get; set; }
        public string Support { get; set; }
    }

    public class PublishedInterfaceAttribute : Attribute
    {
        public PublishedInterfaceAttribute(Type interfaceType)
        {
        }
    }
}

namespace Torritix.Client.Framework.Interfaces
{
    using Torritix.Client.Framework.Common;

    public interface IAgent
    {
        string ServiceName { get; }
        object DynamicValueGet(string key);
        void RaiseEvent(string eventName, object sender, EventManagerArgs args, bool waitForHandlers);
    }

    public class Agent : IAgent
    {
        public string ServiceName => "Agent";
        public Dictionary<string, object> DynamicValues { get; } = new Dictionary<string, object>();
        public event Action<string, object, EventManagerArgs> EventRaised;

        public object DynamicValueGet(string key)
        {
            return DynamicValues.GetValueOrDefault(key);
        }

        public void RaiseEvent(string eventName, object sender, EventManagerArgs args, bool waitForHandlers)
        {
            EventRaised?.Invoke(eventName, sender, args);
        }
    }
}
