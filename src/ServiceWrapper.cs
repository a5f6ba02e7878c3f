namespace KactusDiscovery
{
    using System;
    using System.Configuration;
    using System.ServiceModel;

    // Busca la direccion del appserver (grupo.llave) en la configuracion de la DLL
    // (KSlReclaBD.dll.config) y crea el canal de wcf hacia ella
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String grupo, String llave)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(ServiceWrapper<T>).Assembly.Location);
            String address = config.AppSettings.Settings[grupo + "." + llave].Value;
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
