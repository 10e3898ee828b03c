using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server: net.tcp to host servidor on port puerto,
    /// endpoint KSlParslWCF, with sessions and no security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string servidor, string puerto)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + servidor + ":" + puerto + "/KSlParslWCF");
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel the factory created; it also implements IClientChannel.
        /// </summary>
        public T Channel { get; private set; }
    }
}
