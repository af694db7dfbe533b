// Stand-in for System.ServiceModel on Mono, which fails with "IDuplexSessionChannel is not
// supported" on net.pipe. Only the members that JallaTia and its updater service call.
using System;

namespace System.ServiceModel
{
    /// <summary>Marks an interface as a service contract.</summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceContractAttribute : Attribute
    {
    }

    /// <summary>Marks a method as an operation of its contract.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute
    {
    }

    /// <summary>An endpoint address such as net.pipe://localhost/Some/Path.</summary>
    public class EndpointAddress
    {
        public EndpointAddress(string uri)
        {
            Uri = new Uri(uri);
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>The named-pipe binding; its timeouts are kept but a call needs none of them.</summary>
    public class NetNamedPipeBinding : Channels.Binding
    {
    }
}

namespace System.ServiceModel.Channels
{
    /// <summary>Base of the bindings, holding their four timeouts.</summary>
    public abstract class Binding
    {
        public TimeSpan CloseTimeout { get; set; } = TimeSpan.FromMinutes(1);
        public TimeSpan OpenTimeout { get; set; } = TimeSpan.FromMinutes(1);
        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);
        public TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);
    }
}
