// Stand-in for the net.pipe transport of System.ServiceModel on Mono: one call per connection,
// the operation's name and arguments going over System.IO.Pipes and the result or fault coming back.
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;

namespace System.ServiceModel
{
    internal static class PipeTransport
    {
        /// <summary>How long a client waits for a listening host: a host that is there answers at once.</summary>
        private const int ConnectTimeoutMilliseconds = 1000;

        /// <summary>Maps net.pipe://localhost/A/B/C to the local pipe name A_B_C.</summary>
        public static string PipeName(Uri address)
        {
            return address.AbsolutePath.Trim('/').Replace('/', '_');
        }

        public static void Write(Stream stream, object value)
        {
            new BinaryFormatter().Serialize(stream, value);
            stream.Flush();
        }

        public static object Read(Stream stream)
        {
            return new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>Sends one call and returns its result; a fault on the host is thrown here.</summary>
        public static object Call(Uri address, string operation, object[] arguments)
        {
            using (var pipe = new NamedPipeClientStream(".", PipeName(address), PipeDirection.InOut))
            {
                try
                {
                    pipe.Connect(ConnectTimeoutMilliseconds);
                }
                catch (TimeoutException e)
                {
                    throw new IOException("There was no endpoint listening at " + address + ".", e);
                }

                Write(pipe, new object[] { operation, arguments });
                var reply = (object[])Read(pipe);
                if (!(bool)reply[0])
                {
                    throw new InvalidOperationException((string)reply[1]);
                }

                return reply[1];
            }
        }
    }
}
