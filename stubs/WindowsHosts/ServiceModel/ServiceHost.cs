// Stand-in for System.ServiceModel.ServiceHost on Mono: listens on a named pipe and answers each
// call with a new instance of the service type.
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace System.ServiceModel
{
    public class ServiceHost
    {
        private readonly Type m_serviceType;
        private readonly Uri m_baseAddress;
        private readonly List<KeyValuePair<Type, Uri>> m_endpoints = new List<KeyValuePair<Type, Uri>>();
        private volatile bool m_open;

        public ServiceHost(Type serviceType, params Uri[] baseAddresses)
        {
            m_serviceType = serviceType;
            m_baseAddress = baseAddresses.FirstOrDefault();
        }

        public void AddServiceEndpoint(Type implementedContract, Channels.Binding binding, string address)
        {
            m_endpoints.Add(new KeyValuePair<Type, Uri>(implementedContract,
                new Uri(m_baseAddress.ToString().TrimEnd('/') + "/" + address)));
        }

        public void Open()
        {
            m_open = true;
            foreach (var endpoint in m_endpoints)
            {
                var contract = endpoint.Key;
                var pipeName = PipeTransport.PipeName(endpoint.Value);
                var first = Listen(pipeName);
                new Thread(() => AcceptLoop(contract, pipeName, first)) { IsBackground = true }.Start();
            }
        }

        public void Close()
        {
            m_open = false;

            // A listener blocked in WaitForConnection wakes only on a connection: make one, so
            // that it sees the host closed and lets the pipe go.
            foreach (var endpoint in m_endpoints)
            {
                try
                {
                    using (var wake = new NamedPipeClientStream(".", PipeTransport.PipeName(endpoint.Value)))
                    {
                        wake.Connect(1000);
                    }
                }
                catch (Exception)
                {
                    // Nobody listens any more.
                }
            }
        }

        private static NamedPipeServerStream Listen(string pipeName)
        {
            return new NamedPipeServerStream(pipeName, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        private void AcceptLoop(Type contract, string pipeName, NamedPipeServerStream pipe)
        {
            while (m_open)
            {
                try
                {
                    pipe.WaitForConnection();
                }
                catch (Exception)
                {
                    pipe.Dispose();
                    return;
                }

                if (!m_open)
                {
                    pipe.Dispose();
                    return;
                }

                // The next instance listens before this call is served, so callers never find no host.
                var connected = pipe;
                pipe = Listen(pipeName);
                ThreadPool.QueueUserWorkItem(_ => Serve(contract, connected));
            }

            pipe.Dispose();
        }

        private void Serve(Type contract, NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                object[] reply;
                try
                {
                    var call = (object[])PipeTransport.Read(pipe);
                    var arguments = (object[])call[1];
                    var operation = contract.GetMethods().First(m => m.Name == (string)call[0]
                        && m.GetParameters().Length == arguments.Length);
                    var instance = Activator.CreateInstance(m_serviceType, true);
                    reply = new object[] { true, operation.Invoke(instance, arguments) };
                }
                catch (TargetInvocationException e)
                {
                    reply = new object[] { false, e.InnerException.Message };
                }
                catch (Exception e)
                {
                    reply = new object[] { false, e.Message };
                }

                try
                {
                    PipeTransport.Write(pipe, reply);
                }
                catch (Exception)
                {
                    // The caller went away; nothing is left to answer.
                }
            }
        }
    }
}
