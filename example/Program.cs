// Does the host's part, what the Delphi client does through COM: Example.exe host:port serviceName user password
using System;
using AppServerClient;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (AppServerProxy proxy = new AppServerProxy())
            {
                // Set_Appserver has to run before any other call on the proxy; the tests expect a
                // COMException from a proxy whose address was never set.
                proxy.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int result = proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                if (result != 0)
                {
                    Console.WriteLine("Ingreso rechazado (" + result + "): " + error);
                    return;
                }
                Console.WriteLine("Ingreso (" + result + "): " + string.Join(", ", (object[])dataOut));
                Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
                Console.WriteLine("Proveedores: " + proxy.AS_GetProviderNames());
            }
        }
    }
}
