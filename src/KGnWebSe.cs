/*
 * Gives COM clients an object that forwards each IKGnWebSe and Midas.IAppServer call to a WCF
 * service channel. It converts COM values such as DBNull into the object arrays that the service
 * contract expects. Set_Appserver has to run first: it saves host and port and creates the channel
 * that all other calls use. ProgramLogin saves its input so that InicializaServer can rebuild the
 * channel and log in again after a communication error, and some methods then retry their call
 * once. Service faults, timeouts and other errors reach the COM client as COMException, often with
 * a fixed inactivity message, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KGnWebSeBD
{
    /// <summary>
    /// AutoDual gives COM a class interface that supports both late-bound and vtable calls, and COM
    /// clients create the object through this ProgId and Guid.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KGnWebSeBD.KGnWebSe")]
    [Guid("0EC745E0-9507-4850-8D84-3A75B33FBF4D")]
    public class KGnWebSe:IKGnWebSe, Midas.IAppServer,IDisposable
    {

        /// <summary>
        /// Service proxy. It is null until Set_Appserver runs, Set_Appserver replaces it on every
        /// call, and Dispose releases it.
        /// </summary>
        ServiceReference.IKGnWebSeWCF com;
        /// <summary>
        /// Inactivity message that tells the user to log in again. It is appended to the exception
        /// type name when a call times out and, in several methods, when a communication error
        /// occurs.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KGnWebSe()
        {
        }

        /// <summary>
        /// g_data_in holds the last input passed to ProgramLogin, and InicializaServer sends it
        /// again. g_data_out receives the output of that replayed login.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login is
        /// rejected.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// g_host and g_port hold the address last given to Set_Appserver, and InicializaServer
        /// reuses them to rebuild the channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Called only from catch blocks. Any exception it throws therefore replaces the original
        /// error that the COM client would have seen.
        /// </summary>
        private void InicializaServer()
        {
            // Rebuilds the channel from the last saved address values and then replays the last
            // login payload. This runs only after some earlier call has stored g_host, g_port
            // and g_data_in.
            Set_Appserver(g_host, g_port); 

            // A communication error or timeout during the replayed login makes ProgramLogin return
            // 0 instead of throwing. In that case this method returns normally and the caller goes
            // on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out  g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            // The address is saved before the channel is built, so InicializaServer can rebuild
            // the same connection later.
            g_host = host;
            g_port = port;
            // Each call replaces the channel. The previous channel is aborted so that it does not
            // stay open.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            // Only the wrapper's Channel is kept. The abort above and Dispose both cast it to
            // IClientChannel.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnWebSeWCF>(host, port).Channel;

        }

        /// <summary>
        /// Sends a delta of changes to the service and returns its result. A null result becomes
        /// DBNull.Value, so the COM client receives a Null variant rather than an Empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object rta;
            try
            {
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                {
                    return DBNull.Value;
                }
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first. Faults raised by the service therefore reach the client without a
                // reconnect.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // On a communication error the method reconnects, logs in again and sends the
                // delta once more. An exception from this retry is not caught by the handlers of
                // this try, so it reaches the caller as it is.
                InicializaServer();
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                {
                    return DBNull.Value;
                }
                return rta;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta already, so after reconnecting it is not
                // sent again.
                InicializaServer();
                // The exception type name is followed directly by the inactivity message, with no
                // separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error becomes a COMException with the type name and the message,
                // including a NullReferenceException when com has not been set yet.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        #region IAppServer Members

        /// <summary>
        /// Normalizes the arguments before sending, because the contract takes an object[]. DBNull
        /// becomes an empty string, and any value that is not an array is wrapped in a one-element
        /// array. For example, Params = 5 is sent as {5}, and Params = DBNull is sent as {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                // A null CommandText is sent as an empty string.
                CommandText = "";
            }
            if(Params is DBNull)
            {
                Params = "";
            }

            object[] obj;
            if (Params is object[] && !(Params is DBNull))
            {
                obj = (object[])Params;
            }
            else
            {
                obj = new Object[1];
                obj[0] = Params;
            }

            object rta;
            try
            {
                // obj is passed by ref, but nothing the service writes into it is copied back. The
                // caller's Params is set to an empty string after every successful call.
                rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                Params = "";
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // On a communication error the method reconnects, logs in again and repeats the
                // read once on the new channel.
                InicializaServer();
                rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                Params = "";
                return rta;
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates, a timeout here also leads to a reconnect and a single
                // repeat of the request.
                InicializaServer();
                rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                Params = "";
                return rta;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] obj ;

            // Data must be DBNull, an object[] or null. DBNull is sent as {""} and null is sent as
            // null. The cast sits outside the try, so an InvalidCastException for any other type
            // reaches the caller without being wrapped.
            if (!(Data is DBNull))
            {
                obj = (object[])Data;
            }
            else
            {
                obj = new Object[1];
                obj[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, obj);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnects, logs in again and repeats the request once. An error in the repeat
                // is not wrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, obj);
            }
            catch (TimeoutException ex)
            {
                // A timeout is not retried, and the client receives the inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Same handling as AS_DataRequest: the request is repeated once after a reconnect,
                // and a timeout is not repeated.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData passes through by ref, so the service's value reaches the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded unchanged, with no DBNull or array normalization.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Unlike the other IAppServer methods, a communication error here is not retried.
                // It becomes a COMException that carries only the message.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKGnWebSeBD Members

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the cast and the call, so InicializaServer replays
                // exactly what the client sent. p_data_in must be an object[] or null. Any other
                // type fails the cast, and the last handler turns that into a COMException.
                g_data_in = p_data_in;
                var var_in = (object[])p_data_in;
                object[] objOut;
                var rta = com.ProgramLogin(var_in, out objOut, out p_txtError);
                p_data_out = objOut;
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication errors and timeouts do not throw. The method returns 0, sets
                // p_data_out to 0 and puts the error text in p_txtError. InicializaServer relies
                // on this, because it treats only a return of 1 as a failure.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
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

        #endregion

        #region IKGnWebSeOtrBD Members


        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] obj;

            // DBNull input is sent as {""}. Any other input must be an object[] or null, and this
            // cast sits outside the try.
            if (pDataIN is DBNull)
            {
                obj = new Object[1];
                obj[0] = "";
            }
            else
            {
                obj = (object[])pDataIN;
            }

            try
            {
                object[] objOut;
                int rta = com.Generic(obj, out objOut);
                pDataOUT = objOut;
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here: communication errors and timeouts both give the inactivity
                // message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // From this method on, two spaces separate the exception type name from the
                // message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The code is forwarded unchanged. Since the method returns nothing, an exception
                // is the only sign that the call failed.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[] or null. The service's result comes back only
                // through pDataOUT.
                var var_in = (object[])pArrPrograma;
                object[] objOut;
                com.BuscarPathProgramaArreglo(var_in, pStParams, pStTipUsua, pStCodUsua, out objOut);
                pDataOUT = objOut;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged. A communication error is
                // reported and not retried.
                var var_in = (object[])pDataIN;
                int rta = com.GenerarRMT(var_in);
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The input array is forwarded unchanged, and errors are wrapped without a
                // reconnect.
                var var_in = (object[])pDataIN;
                com.AsignaEmpresa(var_in);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] var_in, objOut;
            int rta;
            try
            {
                var_in = (object[])pDataIN;
                rta = com.EjecutarSQL(var_in, out objOut, out pStError);
                pDataOUT = objOut;
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnects, logs in again and runs the statement once more on the new channel.
                // The out values from that second run are what the caller receives.
                InicializaServer();
                var_in = (object[])pDataIN;
                rta = com.EjecutarSQL(var_in, out objOut, out pStError);
                pDataOUT = objOut;
                return rta;
            }
            catch (TimeoutException ex)
            {
                // The server may still run the statement, so after reconnecting it is not sent
                // again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public int ProbarConexion(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                var var_in = (object[])pDataIn;
                object[] objOut;
                int rta = com.ProbarConexion(var_in, out objOut, out pStError);
                pDataOut = objOut;
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A failed connection test is reported as a COMException with the inactivity
                // message and is not retried.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        #endregion

        void c_channel_Faulted(object sender, EventArgs e){}

        public void Dispose()
        {
            // A channel in the Faulted state cannot be closed cleanly, so it is aborted. Otherwise
            // it is closed gracefully, which can itself throw if the connection drops; the channel
            // is then aborted and the error passed on.
            if (com != null)
            {
                var channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    try
                    {
                        channel.Close();
                    }
                    catch
                    {
                        channel.Abort();
                        throw;
                    }
                }
            }
        }

    }
}
