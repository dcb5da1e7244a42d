// Stand-in for the Kactus application server (service KNmIcftoWCF), which is not rebuilt here: it implements
// KNmIcftoBD.ServiceReference.IAppServerWcf plainly, answering each call from its arguments and from what earlier
// calls gave it, so that KNmIcftoBD's code can run. Usage: mono KNmIcftoWCF.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmIcftoBD.ServiceReference;

namespace KNmIcftoWCF
{
    // Mono hands a FaultException on to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmIcfto : IAppServerWcf
    {
        static readonly Dictionary<string, List<string>> Proveedores = new Dictionary<string, List<string>>();
        bool logueado;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmIcfto));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.Transport), "net.tcp://127.0.0.1:" + puerto + "/KNmIcftoWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("KNmIcftoWCF escuchando en net.tcp://127.0.0.1:" + args[0] + "/KNmIcftoWCF");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void VerificarLogin()
        {
            if (!logueado) { throw new FaultException("Sesión no iniciada, por favor ingrese con ProgramLogin"); }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            logueado = true;
            pDataOUT = new object[] { pDataIN[0] };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificarLogin();
            lock (Proveedores)
            {
                if (!Proveedores.ContainsKey(ProviderName)) { Proveedores[ProviderName] = new List<string>(); }
                Proveedores[ProviderName].AddRange(Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            VerificarLogin();
            List<string> registros;
            lock (Proveedores)
            {
                if (!Proveedores.TryGetValue(ProviderName, out registros)) { throw new FaultException("Proveedor desconocido: " + ProviderName); }
                registros = registros.Where(r => r.Contains(CommandText)).Take(Count > 0 ? Count : int.MaxValue).ToList();
            }
            RecsOut = registros.Count;
            return Encoding.UTF8.GetBytes(string.Join("\n", registros));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificarLogin();
            return ProviderName + ":" + Data.Length + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            VerificarLogin();
            lock (Proveedores) { return string.Join(",", Proveedores.Keys); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificarLogin();
            OwnerData = ProviderName + ":" + OwnerData;
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificarLogin();
            return ProviderName + ":" + Row + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            VerificarLogin();
            Params = ProviderName + ":" + CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarLogin();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificarLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificarLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarLogin();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarLogin();
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { "Ejecutada: " + pDataIN[0] };
            return 0;
        }
    }
}
