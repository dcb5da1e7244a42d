using System.ServiceModel;

namespace KactusDiscovery
{
    /// Abre un canal WCF de contrato T hacia net.tcp://{valueA}/{valueB}:
    /// valueA es host:puerto del servidor de aplicaciones, valueB el nombre del servicio.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // Transport security has to match the server's net.tcp binding, or the channel fails
            // when it is first used.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
