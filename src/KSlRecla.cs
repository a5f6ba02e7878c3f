/*
 * Exposes a remote WCF service to COM clients: each call is forwarded over the channel held in
 * com, and service failures are turned into COMException. Set_Appserver must run first, because it
 * keeps the group and key and builds the channel; ProgramLogin then keeps the login input. When a
 * channel call fails with a communication error, and in some methods also with a timeout,
 * InicializaServer rebuilds the channel from those saved values, repeats the login, and the method
 * retries its call once. DBNull and variant inputs are reshaped into object arrays before they
 * cross to the service, and Dispose closes or aborts the channel.
 */
namespace KSlReclaBD

{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;

    // Luego se define la interfaz de la DLL q esta expuesta ya a java o vbs
    // Cuando hay Set Appserver se debe volver a inicializar el canal de wcf
    // para q las llamadas se hagan al servidor de ese appserver
    [Guid("EFEBCCA9-3A84-48B4-8A2A-4E2049E856D9")]
    [ComVisible(true)]
    public interface IKSlRecla
    {
        /// <summary>
        /// Stores both values for later re-initialisation and replaces the service channel. Every
        /// other member depends on it having run, since com stays null until then.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);
        /// <summary>
        /// The implementation throws from InicializaServer when this returns 1, while connection
        /// failures and timeouts come back as 0 with the exception text in p_txtError.
        /// </summary>
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        // Bloque Generico
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    // Como la DLL es expuesta para visual aqui no se implementa un metod main XD
    [Guid("EA60C7B0-AA38-47B2-A54C-33CC22C488D4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSlReclaBD.KSlRecla")]
    [ComVisible(true)]
    public class KSlRecla : IKSlRecla, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Channel to the service. It is null until Set_Appserver runs and is replaced on every
        /// Set_Appserver call, including the one made by InicializaServer.
        /// </summary>
        ServiceReference.IKSlReclaWCF com;

        /// <summary>
        /// Text appended after the exception type name when a timeout or communication failure is
        /// reported, in place of the exception's own message.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        // Constructor
        public KSlRecla()
        {
        }

        #region Eventos

        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can repeat the login after
        /// the channel is rebuilt.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Receives the error text of a repeated login and becomes the COMException message when
        /// that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Group and key from the last Set_Appserver call, passed back unchanged by
        /// InicializaServer to build a fresh channel.
        /// </summary>
        private string g_grupo;
        private string g_llave;

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved input. Set_Appserver and
        /// ProgramLogin must both have run before this; otherwise it passes a null group, key and
        /// input. A result of 1 ends in a COMException carrying the server's text. A 0 from a
        /// caught connection failure does not throw, so the caller goes on to its retry call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_grupo, g_llave);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #endregion 

        #region "Metodos Nml"

        #region "IAppServer interface"

        /// <summary>
        /// Sends a delta of changes to the named provider. FaultException derives from
        /// CommunicationException, so its catch must come first for the server's own message to be
        /// kept. Plain communication errors and timeouts rebuild the session and repeat the call
        /// once, and a failure in that repeated call leaves the method as thrown, without
        /// COMException wrapping.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
                                     out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,
                                                    ref OwnerData);

                // The retry paths below apply the same null-to-DBNull rule, so every successful
                // path hands COM the same kind of value.
                if (result == null)
                {
                    return DBNull.Value;
                }

                return result;

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,
                                                    ref OwnerData);

                // Si el resultado es nulo se retorna DBNull.Value
                // En caso contrario el retorno se asigna al resultado
                if (retorno == null)
                {
                    return DBNull.Value;
                }

                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,
                                                    ref OwnerData);

                // Si el resultado es nulo se retorna DBNull.Value
                // En caso contrario el retorno se asigna al resultado
                if (retorno == null)
                {
                    return DBNull.Value;
                }

                return retorno;
            }
            catch (Exception err)
            {
                // The type's full name is joined to the message with no separator, e.g.
                // System.InvalidCastException immediately followed by the message text.
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Fetches records from the named provider after normalising the COM inputs. For example,
        /// Params = 5 becomes recParams = {5}; Params = DBNull first becomes "" and then {""}; an
        /// object[] is passed as is. Both communication errors and timeouts trigger a re-login and
        /// a single retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                    string CommandText, ref object Params, ref object OwnerData)
        {

            // A null command text is sent to the service as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            Object[] recParams;
            if (Params is Object[] && !(Params is DBNull))
            {
                recParams = (Object[])Params;
            }
            else
            {
                recParams = new Object[1];
                recParams[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                                                  Options, CommandText, ref recParams,
                                                  ref OwnerData);

                // Params is reset after the call, so values the service sends back in recParams
                // never reach the COM caller.
                Params = "";

                return result;

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                                                  Options, CommandText, ref recParams,
                                                  ref OwnerData);
                // The retry resets Params the same way, so the caller sees "" on every successful
                // path.
                Params = "";
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                                                  Options, CommandText, ref recParams,
                                                  ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Sends a request to the named provider. Data that is not DBNull is cast to object[]
        /// outside the try block, so a non-array value raises InvalidCastException straight to the
        /// caller, while null is passed on as a null array. Only communication errors get a
        /// re-login and retry; a timeout is reported with the inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametros = null;

            if (!(Data is DBNull))
            {
                parametros = (object[])Data;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }

        }

        /// <summary>
        /// Asks the service for its provider names. A communication error rebuilds the session and
        /// asks once more, and a timeout is reported with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {

                return com.AS_GetProviderNames();
            }
            catch (FaultException err)
            {
                // Se retorna la exepcion generada por el servidor
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }


        /// <summary>
        /// Same error handling as AS_GetProviderNames. OwnerData is passed by reference, so the
        /// service's changes come back to the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // Retorna los parametros del proveedor en el servidor
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException err)
            {
                // Se retorna la exepcion generada por el servidor
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Row is passed to the service unchanged, and the call follows the same
        /// retry-on-communication-error rule as the other provider requests.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType,
                                    ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException err)
            {
                // Se retorna la exepcion generada por el servidor
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Runs a command on the provider with no retry. Communication errors become a COMException
        /// with their own message, and timeouts with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params,
                               ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException err)
            {
                // Se retorna la exepcion generada por el servidor
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        #endregion

        // Metodos normales 
        #region "Metodos"
        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            // The input is saved in g_data_in before the cast, so even an input that fails the
            // cast is what a later InicializaServer replays.
            try
            {
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                Int32 lnConec = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;
                return lnConec;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                // Connection failures and timeouts do not throw here. The caller gets 0, a boxed 0
                // in p_data_out and the exception text, and InicializaServer does not treat that
                // as a failure.
                p_data_out = 0;
                p_txtError = err.Message;
                return 0;
            }
            catch (TimeoutException err)
            {
                p_data_out = 0;
                p_txtError = err.Message;
                return 0;
            }
            catch (Exception err)
            {
                throw new COMException(err.Message);
            }
        }

        /// <summary>
        /// Forwards generic data to the service. DBNull input becomes a one-element array holding
        /// an empty string; any other value is cast to object[] before the try, so a wrong type
        /// escapes without COMException wrapping. Unlike the provider calls, no failure here is
        /// retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametros = null;

            if (pDataIN is DBNull)
            {
                parametros = new Object[1];
                parametros[0] = "";
            }
            else
            {
                parametros = (object[])pDataIN;
            }
            try
            {
                object[] recData;
                int resultado = com.Generic(parametros, out recData);
                pDataOUT = recData;
                return resultado;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time with no retry. For communication errors and timeouts
        /// the message is the type name, two spaces and the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }            
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Forwards the program code with the same no-retry error mapping as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// The variant must hold an object array. The cast happens inside the try, so a wrong type
        /// becomes a COMException, and the array the service returns is handed back to COM as a
        /// variant.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {

            try
            {
                Object[] pArrProgramaArr = (Object[])pArrPrograma;
                Object[] pDataOUTArr;
                com.BuscarPathProgramaArreglo(pArrProgramaArr, pStParams, pStTipUsua, pStCodUsua, out pDataOUTArr);
                pDataOUT = pDataOUTArr;

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast sits inside the try, so a non-array input is reported as a COMException
                // with the type name, two spaces and the message.
                object[] pDataINArr = (object[])pDataIN;
                return com.GenerarRMT(pDataINArr);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same input rule as GenerarRMT: a non-array input becomes a COMException, and
                // nothing is retried.
                object[] pDataINArr = (object[])pDataIN;
                com.AsignaEmpresa(pDataINArr);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        /// <summary>
        /// Runs SQL through the service and returns its code, output rows and error text.
        /// Communication errors and timeouts both rebuild the session and repeat the call. Each
        /// handler casts the input again because variables declared in the try block are not
        /// visible in a catch.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataINArr = (object[])pDataIN;
                object[] pDataOUTArr;
                int rta = com.EjecutarSQL(pDataINArr, out pDataOUTArr, out pStError);
                pDataOUT = pDataOUTArr;
                return rta;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                object[] pDataINArr = (object[])pDataIN;
                object[] pDataOUTArr;
                int rta = com.EjecutarSQL(pDataINArr, out pDataOUTArr, out pStError);
                pDataOUT = pDataOUTArr;
                return rta;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] pDataINArr = (object[])pDataIN;
                object[] pDataOUTArr;
                int rta = com.EjecutarSQL(pDataINArr, out pDataOUTArr, out pStError);
                pDataOUT = pDataOUTArr;
                return rta;
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        ///////
        // Metodos auxiliares
        ///////

        #region "Aux Methods"

        // CHANNEL FACTORY
        public void Set_Appserver(String valueA, String valueB)
        {
            // Se asigna los valores de grupo y llave

            g_grupo = valueA;
            g_llave = valueB;

            // Each call builds a new wrapper from the group and key and takes its channel, so all
            // later calls go through the channel for this pair.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKSlReclaWCF>(valueA, valueB).Channel;

        }

        #endregion

        // Eventos
        private void OnChannelFaulted(Object sender, EventArgs e)
        { }
        #endregion

        #endregion

        // Dispose - Clean
        #region "Dispose"
        public void Dispose()
        {
            // There is nothing to release if Set_Appserver never ran.
            if (com != null)
            {
                // A faulted channel is aborted instead of closed, since WCF's Close on a faulted
                // channel throws; the return skips the Close below.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();

                    return;
                }
                ((IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
