/*
 * Exposes a COM object that forwards each call from COM clients to a WCF service contract
 * (IAppServerWcf) and returns that service's results. It turns the loosely typed COM arguments
 * (object, DBNull) into the object[] arrays the contract expects, and rethrows failures as
 * COMException. Set_Appserver must run first, because it stores two values and builds the channel
 * that every other method uses. ProgramLogin records its input so that InicializaServer can later
 * rebuild the channel from the stored values and replay the same login. Some methods reconnect and
 * retry once on a CommunicationException, while others only rethrow, and Dispose closes or aborts
 * the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;



namespace KNmIcftoBD
{
    /// <summary>
    /// The fixed Guid and ProgId are how COM clients find this class once it is registered, so
    /// changing them cuts off existing clients; AutoDual generates a class interface covering all
    /// public methods.
    /// </summary>
    [ComVisible(true)]
    [Guid("C90AC2C3-8EB9-43F1-A47F-E4DC2D3DD06C"), ProgId("KNmIcftoBD.KNmIcfto")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmIcfto : IKNmIcfto, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, so calling any operation first raises a
        /// NullReferenceException, which the catch-all clauses rethrow as a COMException.
        /// </summary>
        private KNmIcftoBD.ServiceReference.IAppServerWcf com;
        /// <summary>
        /// Text appended to the exception type name for timeouts and some communication failures;
        /// the AppServer methods append it directly, while the later methods put two spaces
        /// between.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, saved by ProgramLogin and replayed by InicializaServer after a
        /// reconnect; g_data_out and g_Txterror receive that replay's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// The two Set_Appserver arguments, kept so that InicializaServer can build an identical
        /// channel again.
        /// </summary>
        string g_valueA;
        string g_valueB;

        public KNmIcfto()
        {
        }

        /// <summary>
        /// Rebuilds the channel and replays the saved login, treating a login result of 1 as
        /// failure and throwing the server's error text. If the replayed login hits a communication
        /// error, ProgramLogin returns 0, so no exception is raised here and the caller's retry
        /// proceeds on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) { throw new COMException(g_Txterror); }
        }

        #region Miembros de IAppServer

        /// <summary>
        /// Replaces the channel on every call, and InicializaServer also calls it, so the field
        /// always refers to the most recently built channel.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            com = new ServiceWrapper<ServiceReference.IAppServerWcf>(valueA,valueB).Channel;
        }

        /// <summary>
        /// A null result is returned as DBNull.Value, which COM interop passes to the client as a
        /// Null variant rather than an empty reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return System.DBNull.Value; } else { return result; }
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnects and retries once. An exception thrown by the retry is not caught by
                // the sibling catch clauses, so it reaches the COM caller unwrapped.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return System.DBNull.Value; } else { return result; }
            }
            catch (System.TimeoutException ex)
            {
                // Reconnects so that the next call has a fresh channel, but does not retry; the
                // caller gets the inactivity text instead.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes COM arguments before the call. A null CommandText is sent as "". An object[]
        /// in Params is passed through as is, and any other value is wrapped in a one-element
        /// array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // DBNull becomes "", which the next branch wraps, so DBNull is sent as {""}. For
            // example, Params "x" is sent as {"x"}, and {1, 2} is sent unchanged.
            if (Params is System.DBNull) { Params = ""; }
            object[] arg;
            if (Params is object[] && !(Params is DBNull))
                arg = (object[])Params;
            else
            {
                arg = new object[1];
                arg[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arg, ref OwnerData);
                // The caller always gets "" back in Params. Any values the service writes back
                // through arg stay local.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arg, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException ex)
            {
                // Unlike the other AppServer methods, a timeout here also reconnects and retries
                // the call once.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arg, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Anything other than DBNull is cast straight to object[] before the try block, so a
        /// non-array Data raises an InvalidCastException that reaches the caller unwrapped. DBNull
        /// is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arg;
            if (!(Data is DBNull))
                arg = (object[])Data;
            else
            {
                arg = new object[1];
                arg[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnect and single retry; an exception thrown by the retry propagates
                // unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arg);
            }
            catch (System.TimeoutException ex)
            {
                // A timeout only rethrows and does not reconnect.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: a communication error triggers one reconnect and retry,
        /// and a timeout only rethrows.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes by reference through to the service, so the caller sees whatever the
        /// service writes back, including on the retry path.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded untouched; only communication errors get a reconnect and a retry.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No retry on any error. Communication errors are rethrown with their own message rather
        /// than the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Métodos propios

        /// <summary>
        /// Saves the input before calling the service so that InicializaServer can replay it even
        /// if this call fails. Communication errors and timeouts do not throw: they return 0, put
        /// the exception message in p_txtError and set p_data_out to 0.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                // Inside the try block, so an input that is not an array raises an
                // InvalidCastException, which comes back as a COMException carrying only its
                // message.
                object[] varSend = (object[])p_data_in;
                object[] auxData;

                int result = com.ProgramLogin(varSend, out auxData, out p_txtError);

                p_data_out = auxData;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// DBNull is sent as {""}, and any other value is cast to object[] outside the try block.
        /// Every failure is rethrown and none is retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arg;
            if (pDataIN is System.DBNull)
            {
                arg = new object[1];
                arg[0] = "";
            }
            else
            {
                arg = (object[])pDataIN;
            }
            try
            {
                object[] auxDataOut;
                // The service's out array goes back to the caller through the object parameter.
                int intResult = com.Generic(arg, out auxDataOut);
                pDataOUT = auxDataOut;
                return intResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// This method and the three after it never reconnect: every failure becomes a
        /// COMException, with two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                DateTime dtmRet = com.BuscarFechaServidor();

                return dtmRet;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        /// <summary>
        /// The program array is cast inside the try block, so a non-array argument comes back as a
        /// COMException. Only the out array is returned.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] varSend = (object[])pArrPrograma;
                object[] auxData;

                com.BuscarPathProgramaArreglo(varSend, pStParams, pStTipUsua, pStCodUsua, out auxData);
                pDataOUT = auxData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's integer result unchanged; the input must be an object[], or the
        /// cast fails into the catch-all.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] varSend = (object[])pDataIN;

                int ret = com.GenerarRMT(varSend);

                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the array only; there is no reply data, and failures are wrapped without a
        /// retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] varSend = (object[])pDataIN;

                com.AsignaEmpresa(varSend);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Mirrors the AppServer pattern: a communication error triggers one reconnect and retry,
        /// and a timeout reconnects and then throws.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] varSend = (object[])pDataIN;
                object[] auxData;

                int ret = com.EjecutarSQL(varSend, out auxData, out pStError);
                pDataOUT = auxData;

                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // Repeats the cast and the call on the new channel from InicializaServer; an
                // exception thrown here escapes unwrapped.
                object[] varSend = (object[])pDataIN;
                object[] auxData;

                int ret = com.EjecutarSQL(varSend, out auxData, out pStError);
                pDataOUT = auxData;

                return ret;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully (Close throws), so it is aborted; any
        /// other state gets an orderly Close.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The channel object from the wrapper is cast to IClientChannel to reach its state
                // and its lifetime methods.
                if (((IClientChannel)(com)).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)(com)).Abort();
                }
                else
                {
                    ((IClientChannel)(com)).Close();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The COM interface for the non-AppServer operations; its Guid identifies it to registered
    /// clients, and each signature must match the public method in KNmIcfto.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("6EF64183-EAB1-4119-9C6D-A8C00677A2BD")]
    public interface IKNmIcfto
    {
        /// <summary>
        /// Must be called before any other member, because it creates the service channel.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        /// Client/Server methods

        int	ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int	Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
            string pStCodUsua, out object pDataOUT);

        int	GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
