// Does the COM host's part: KNmIcftoCliente.exe HOST:PORT SERVICIO USUARIO CLAVE
using System;
using KNmIcftoBD;

namespace KNmIcftoCliente
{
    class Program
    {
        static int Main(string[] args)
        {
            using (KNmIcfto servidor = new KNmIcfto())
            {
                servidor.Set_Appserver(args[0], args[1]);
                object datosSalida;
                string txtError;
                // A result of 1 means the login was rejected: the text in txtError is printed and
                // the process exits with code 1 before any other call.
                if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out txtError) == 1)
                {
                    Console.WriteLine(txtError);
                    return 1;
                }
                // Reached only after a login that did not return 1.
                Console.WriteLine(servidor.BuscarFechaServidor());
                Console.WriteLine(servidor.AS_GetProviderNames());
            }
            return 0;
        }
    }
}
