// Stand-in for System.ServiceModel.ChannelFactory<T> on Mono: the channel is a transparent proxy
// whose every call goes to the host over a named pipe, matched by the operation's name.
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace System.ServiceModel
{
    public class ChannelFactory<TChannel>
    {
        private readonly EndpointAddress m_address;

        public ChannelFactory(Channels.Binding binding, EndpointAddress remoteAddress)
        {
            m_address = remoteAddress;
        }

        public TChannel CreateChannel()
        {
            return (TChannel)new PipeChannel(typeof(TChannel), m_address.Uri).GetTransparentProxy();
        }

        private class PipeChannel : RealProxy
        {
            private readonly Uri m_address;

            public PipeChannel(Type contract, Uri address) : base(contract)
            {
                m_address = address;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                try
                {
                    var result = PipeTransport.Call(m_address, call.MethodName, call.InArgs);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }
    }
}
