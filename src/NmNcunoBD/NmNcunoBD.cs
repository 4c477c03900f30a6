/*
 * Exposes a remote application-server service to COM clients. KNmNcuno forwards each call to a WCF
 * channel typed by IAppServerContract, and turns COM-style arguments (DBNull, untyped variants)
 * into the object arrays the contract expects. Set_Appserver must run first, because it builds the
 * channel that every other method uses. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel and replay the login, after which several methods retry a failed call once.
 * Errors reach the COM caller as COMException: fault text is passed through, and transport errors
 * carry the class's session message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using Midas;
using KNmNcunoBD.ServiceReference;

namespace KNmNcunoBD
{
    /// <summary>
    /// COM-visible contract with a fixed GUID. It does not declare the AS_ methods, which COM
    /// clients reach through the class's AutoDual interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("072DBC4B-B9B4-42AA-B43E-93281A042DF9")]
    public interface IKNmNcuno {
            void Set_Appserver(string valueA, string valueB);
            int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
            int Generic(object pDataIN, out object pDataOUT);
            DateTime BuscarFechaServidor();
            void ActualizarSalidas(string pStCodProg);
            void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
            int GenerarRMT(object pDataIN);
            void AsignaEmpresa(object pDataIN);
            int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a class interface that lists every public method. COM clients using this
    /// ProgId therefore also see the AS_ methods that come from IAppServer.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("8F3DA5D4-2C99-446A-B502-8E4CE173B55E")]
    [ProgId("KNmNcunoBD.KNmNcuno")]
    public class KNmNcuno : IKNmNcuno, IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel proxy. It is null until Set_Appserver runs, and each call to Set_Appserver
        /// replaces it, including the call that InicializaServer makes.
        /// </summary>
        private IAppServerContract com;

        /// <summary>
        /// Last input given to ProgramLogin, which InicializaServer replays. The out and error
        /// fields below only receive the results of that replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, kept so the channel can be rebuilt with the
        /// same setup.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        
        /// <summary>
        /// Appended to the exception type name when a call fails on transport or timeout. It tells
        /// the user that the inactivity time ran out and that they should log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region AppServer

        /// <summary>
        /// Aplica la actualización de los datos
        /// </summary>
        /// <param name="ProviderName">Nombre provider</param>
        /// <param name="Delta">Arreglo con los datos a actualizar</param>
        /// <param name="MaxErrors">Máximo numero de intentos si encuentra errores</param>
        /// <param name="ErrorCount">Contador de errores</param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException must come before CommunicationException because it derives from it.
            // TimeoutException is not a CommunicationException, so it needs its own clause.
            object resultado;
            try
            {
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so the COM caller gets a Null variant
                // instead of an Empty one.
                return resultado == null ? DBNull.Value : resultado;
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Rebuilds the channel, logs in again and retries once. An exception thrown by the
                // retry is not caught by the sibling clauses, so it leaves the method without
                // being wrapped.
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (TimeoutException ex)
            {
                // The channel is rebuilt for later calls, but this call is not retried. The
                // message is the type name followed directly by Message, with no separator.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Devolver una matriz que contiene los registros de un conjunto de datos. 
        /// </summary>
        /// <param name="ProviderName">Nombre Provider "PrvTextQuery"</param>
        /// <param name="Count">Número de registros a regresar</param>
        /// <param name="RecsOut">Numero de registros efectivos devueltos</param>
        /// <param name="Options">Opciones SEn el ClientDataset Options</param>
        /// <param name="CommandText">Instruccion SQL</param>
        /// <param name="Params">Parámetros eviados en el COmmand text</param>
        /// <param name="OwnerData">Datos enviados para traer por Refresh</param>
        /// <returns></returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM callers may pass an Empty or Null variant, but the service always receives a
            // string and an object[]. For example, Params = 5 becomes {5}, DBNull becomes "" and
            // then {""}, and an object[] passes through unchanged.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";
            object[] param;
            if (Params is object[] && !(Params is System.DBNull))
                param = (object[])Params;
            else
            {
                param = new object[1];
                param[0] = Params;
            }

            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // The caller's Params always comes back as an empty string. Whatever the service
                // wrote into param is not copied back.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException ex)
            {
                // Unlike the other AS_ methods, a timeout here is handled like a dropped
                // connection: reconnect, replay the login and retry once.
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Ejecutuar una función personalizada en el servidor. 
        /// </summary>
        /// <param name="ProviderName">Nombre del Servicio WCF</param>
        /// <param name="Data">Datos a enviar al Servicio WCF</param>
        /// <returns></returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes {""}, and any other value must already be an object[]. Because this
            // cast is outside the try, a mismatch surfaces as InvalidCastException instead of
            // COMException.
            object[] param;
            if(!(Data is DBNull))
                param = (object[])Data;
            else
            {
                param = new object[1];
                param[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Same single reconnect-and-retry as the other AS_ methods. A failure in the retry
                // escapes unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (TimeoutException ex)
            {
                // A timeout here neither rebuilds the channel nor retries the call.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retornar los nombres de todas las definiciones de datos en el AppServer. 
        /// </summary>
        /// <returns></returns>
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
            catch (CommunicationException ex)
            {
                // Only a communication failure triggers the reconnect. A timeout reports Message
                // and leaves the channel as it is.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retorna los datos enviados a "PrvTextQuery" 
        /// </summary>
        /// <param name="ProviderName">Nombre del Programa a Retornar</param>
        /// <param name="OwnerData">Datos Enviados para Retornar</param>
        /// <returns></returns>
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
            catch (CommunicationException ex)
            {
                InicializaServer();
                // OwnerData is passed by ref to the retry as well, so the caller sees whatever the
                // successful call wrote back.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Aplicar los datos en el cliente y mostrar los cambios en el conjunto de datos del servidor. 
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider</param>
        /// <param name="Row">Datos del registro que debemos ver</param>
        /// <param name="RequestType">Tipo de accion a realizar</param>
        /// <param name="OwnerData">Datos enviados por el cliente, para verificar identificador del usuario</param>
        /// <returns></returns>
        public object AS_RowRequest(string ProviderName, object Row, Int32 RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnect and retry once with the same Row and RequestType.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Ejecutar una instrucción SQL en un servidor. 
        /// </summary>
        /// <param name="ProviderName">Parametro del Provider</param>
        /// <param name="CommandText">Instruccion SQL a enviar</param>
        /// <param name="Params">Parametros enviados por el cliente</param>
        /// <param name="OwnerData">Datos enviados por el cliente, para verificar identificador del usuario</param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData go by ref straight to the service, with none of the DBNull
                // handling that AS_GetRecords applies.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect or retry here. A dropped channel is reported with its own message,
                // and the channel is not rebuilt until another method reconnects.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                    throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion


        #region Web Service
        /// <summary>
        /// Stores p_data_in before casting it so InicializaServer can replay it. A return of 1
        /// means failure, and this method also returns 1 on transport failure or timeout, with
        /// p_data_out set to a boxed 0 and the exception text as the error.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                // p_data_in must be an object[]. Any other value throws InvalidCastException,
                // which becomes a COMException carrying only its message.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int resultado = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return resultado;
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        /// <summary>
        /// Metodo generico que envia los datos al servicio
        /// </summary>
        /// <param name="pDataIN"></param>
        /// <param name="pDataOUT"></param>
        /// <returns></returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes {""}. The cast sits outside the try, so a non-array input escapes as
            // InvalidCastException.
            object[] MiObjIn;
            if (pDataIN is System.DBNull) {
                MiObjIn = new object[1];
                MiObjIn[0] = "";
            } else {
                MiObjIn = (object[])pDataIN;
            }
            try
            {
                object[] pDataAux;
                int resultado = com.Generic(MiObjIn, out pDataAux);
                pDataOUT = pDataAux;
                return resultado;
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts both end with Message here, and the channel
                // is not rebuilt.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public DateTime BuscarFechaServidor() {
            try
            {
                // Returns the service's DateTime directly. Any failure throws, with no reconnect.
                return com.BuscarFechaServidor();
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // In this method and the ones below, the type name and the text are separated by
                // two spaces.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg) {
            try
            {
                // The program code is passed unchanged, and nothing is returned on success.
                com.ActualizarSalidas(pStCodProg);
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array input ends as a COMException that
                // includes the exception type name.
                object[] pData = (object[])pArrPrograma;
                object[] pDataInfo;
                // The service's array is handed back as the out object, or stays unassigned if an
                // exception is thrown.
                com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out pDataInfo);
                pDataOUT = pDataInfo;
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN) {
            try
            {
                object[] pData = (object[])pDataIN;
                // The service's integer result is returned as is, and any failure throws without a
                // reconnect.
                return com.GenerarRMT(pData);
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN) {
            try
            {
                object[] pData = (object[])pDataIN;
                // Fire-and-return call: success is signalled only by the absence of an exception.
                com.AsignaEmpresa(pData);
            }
		    catch (FaultException ex)
			{
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Declared outside the try so both the first call and the retry in the catch clause
            // can assign it.
            object[] pDataAux;                
            try
            {
                object[] pData = (object[])pDataIN;
                int resultado = com.EjecutarSQL(pData, out pDataAux, out pStError) ;
                pDataOUT = pDataAux;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and retries once with the same input. pDataIN is cast again because
                // the first cast's local belongs to the try block.
                InicializaServer();

                object[] pData = (object[])pDataIN;
                int resultado = com.EjecutarSQL(pData, out pDataAux, out pStError);
                pDataOUT = pDataAux;
                return resultado;
            }
            catch (TimeoutException ex)
            {
                // Rebuilds the channel for later calls, then reports the timeout without retrying
                // this one.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the channel from the stored setup values and replays the stored login.
        /// ProgramLogin turns transport failures into a return of 1, so any failure here ends as a
        /// COMException carrying the login's error text. That is what a caller sees when its retry
        /// path cannot reconnect.
        /// </summary>
        private void InicializaServer()
        {
            // Called first, because ProgramLogin sends its login over the channel that this call
            // creates.
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

            //	SetAppServer
            //	-------------
            //	Llamado desde el cliente, para definir el servidor que será consultado.
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built so InicializaServer can repeat this exact setup.
            // This method does not log in; ProgramLogin must be called afterwards.
            g_valueA = valueA;
            g_valueB = valueB;

            com = new KactusDiscovery.ServiceWrapper<IAppServerContract>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        //	Dispose
        //	--------
        //	cierra el canal del cliente si fue creado, o lo aborta si quedó en falla
        public void Dispose() {
            // Close throws on a faulted channel, so a faulted channel is aborted instead. The cast
            // relies on the channel object implementing IClientChannel, as WCF channel proxies do.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }

    }
}
