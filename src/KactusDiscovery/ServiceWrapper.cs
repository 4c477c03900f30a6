using System.ServiceModel;

namespace KactusDiscovery
{
    //	ServiceWrapper
    //	--------------
    //	Crea el canal hacia el servicio valueB del servidor valueA (host:puerto),
    //	por net.tcp, el enlace que lleva la sesión que pide el contrato.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB)).CreateChannel();
        }
    }
}
