using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server: net.tcp to host valueA on port valueB,
    /// endpoint KSlParslWCF, with sessions and no security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + ":" + valueB + "/KSlParslWCF");
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel the factory created; it also implements IClientChannel.
        /// </summary>
        public T Channel { get; private set; }
    }
}
