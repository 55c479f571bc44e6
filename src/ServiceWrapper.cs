using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes a channel of contract T to the application server at net.tcp://HOST:PORT/NAME, where
    /// NAME is the contract's name without its leading I. The contract requires sessions, which
    /// net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
