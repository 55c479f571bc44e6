/*
 * Exposes a COM-creatable object that forwards each call to a sessionful WCF service channel and
 * turns failures into COMException for COM callers. Set_Appserver must run first to build the
 * channel from host and port. ProgramLogin should run next, because its input is stored and
 * replayed by InicializaServer whenever a method reconnects. Several methods answer a channel
 * error by rebuilding the channel, logging in again and resending once. How a timeout is handled
 * varies: some methods report it, some resend, and some return zero with error text. COM variants
 * are converted to object arrays before crossing the channel, and Dispose closes the channel, or
 * aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmPreaiBD
{
    /// <summary>
    /// AutoDual generates a dual class interface whose slot layout follows the order of public
    /// members, so reordering or inserting public members changes the layout that early-bound COM
    /// clients depend on.
    /// </summary>
    [ComVisible(true)]
        [Guid("48BE2FEA-602D-4599-A1B6-33DAB5F8A19F")]
        [ProgId("KNmPreaiBD.KNmPreai")]
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class KNmPreai : IKNmPreai, IAppServer, IDisposable
        {
            /// <summary>
            /// Stays null until Set_Appserver runs, so any call made before that raises a
            /// NullReferenceException. The general catch reports it as a COMException whose text
            /// starts with System.NullReferenceException.
            /// </summary>
            private ServiceReference.IKNmPreaiWCF com;
            /// <summary>
            /// Set by ProgramLogin before its cast and call, so it holds the input even when that
            /// login then fails. InicializaServer resends it on every reconnect.
            /// </summary>
            private object g_data_in;
            /// <summary>
            /// Receives the output of the reconnect login only; nothing else reads it.
            /// </summary>
            private object g_data_out;
            /// <summary>
            /// Receives the error text of the reconnect login, and InicializaServer throws this
            /// text when that login returns 1.
            /// </summary>
            private string g_Txterror;
            /// <summary>
            /// Last host and port passed to Set_Appserver, reused by InicializaServer to rebuild
            /// the channel.
            /// </summary>
            private string g_host;
            private string g_port;
            /// <summary>
            /// A null result becomes DBNull.Value, so the COM caller gets a null variant rather
            /// than an empty reference. After a channel error the update is resent once. An
            /// exception from that second call is not caught by this method and leaves it
            /// unwrapped.
            /// </summary>
            public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                try
                {
                    object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    if (obj == null)
                    {
                        return DBNull.Value;
                    }
                    return obj;
                }
                catch (FaultException e)
                {
                    // FaultException derives from CommunicationException, so its handler has to
                    // come first. If it were moved below, a server fault would trigger a reconnect
                    // and resend instead of reaching the caller with the fault text.
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    // Rebuilds the channel and logs in again with the saved input, then resends
                    // the same arguments once.
                    InicializaServer();
                    object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    if (obj == null)
                    {
                        return DBNull.Value;
                    }
                    return obj;
                }
                catch (TimeoutException e)
                {
                    // A timeout gets the same reconnect, but the update is not resent: the first
                    // attempt may already have been applied on the server, so it is reported.
                    InicializaServer();
                    throw new COMException(e.GetType().FullName + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }
            /// <summary>
            /// Normalises COM arguments before the call. A null CommandText becomes an empty
            /// string, a DBNull Params becomes an empty string, and any value that is not an array
            /// is wrapped in a one-element array. For example, 42 becomes { 42 } and DBNull becomes
            /// { "" }.
            /// </summary>
            public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
                                        ref object Params, ref object OwnerData)
            {

                if (CommandText == null)
                {
                    CommandText = "";
                }
                if (Params is System.DBNull)
                {
                    Params = "";
                }
                object[] parametros;
                if (Params is object[])
                {
                    parametros = (object[])Params;
                }
                else
                {
                    parametros = new object[] { Params };
                }
                try
                {
                    object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros,
                                                   ref OwnerData);
                    // Params is reset to an empty string after each call, so anything the service
                    // writes back into parametros does not reach the caller.
                    Params = "";
                    return obj;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    InicializaServer();
                    object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros,
                                                   ref OwnerData);
                    Params = "";
                    return obj;
                }
                catch (TimeoutException)
                {
                    // Unlike AS_ApplyUpdates, a timeout here reconnects and resends the read once,
                    // just as a channel error does.
                    InicializaServer();
                    object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros,
                                                   ref OwnerData);
                    Params = "";
                    return obj;
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }
            public object AS_DataRequest(string ProviderName, object Data)
            {
                object[] parametros;
                // Any value other than DBNull must already be an object array. This cast runs
                // before the try, so an InvalidCastException leaves the method without being
                // turned into a COMException.
                if (!(Data is System.DBNull))
                {
                    parametros = (object[])Data;
                }
                else
                {
                    // DBNull becomes a one-element array holding an empty string, so the service
                    // never receives a null array.
                    parametros = new object[] { "" };
                }
                try
                {
                    return com.AS_DataRequest(ProviderName, parametros);
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    InicializaServer();
                    return com.AS_DataRequest(ProviderName, parametros);
                }
                catch (TimeoutException e)
                {
                    // The text appended here is the fixed inactivity message, not the exception's
                    // own message.
                    throw new COMException(e.GetType().FullName + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }
            public object AS_GetProviderNames()
            {
                try
                {
                    return com.AS_GetProviderNames();
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    InicializaServer();
                    return com.AS_GetProviderNames();
                }
                catch (TimeoutException e)
                {
                    // No reconnect here, so the channel stays as it is. The type name is joined to
                    // the inactivity text with no separator.
                    throw new COMException(e.GetType().FullName + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }
            public object AS_GetParams(string ProviderName, ref object OwnerData)
            {
                try
                {
                    return com.AS_GetParams(ProviderName, ref OwnerData);
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    InicializaServer();
                    return com.AS_GetParams(ProviderName, ref OwnerData);
                }
                catch (TimeoutException e)
                {
                    throw new COMException(e.GetType().FullName + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }
            public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
            {
                try
                {
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    InicializaServer();
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                }
                catch (TimeoutException e)
                {
                    throw new COMException(e.GetType().FullName + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }
            /// <summary>
            /// AS_Execute never reconnects. A channel error is reported with its own message, so
            /// the command is not resent.
            /// </summary>
            public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
            {
                try
                {
                    com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException e)
                {
                    throw new COMException(e.Message);
                }
                catch (TimeoutException e)
                {
                    throw new COMException(e.GetType().FullName + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }

            /// <summary>
            /// Channel errors and timeouts do not throw here. They return 0, put the exception text
            /// in p_txtError and put a boxed 0 in p_data_out, so callers must check p_txtError as
            /// well as the return value.
            /// </summary>
            public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
            {
                try
                {
                    g_data_in = p_data_in;
                    // This cast runs inside the try. A value that is not an array therefore
                    // surfaces as a COMException holding only the cast message, without the type
                    // name.
                    object[] pDataIn = (object[])p_data_in;
                    object[] pDataOut;
                    int retorno = com.ProgramLogin(pDataIn, out pDataOut, out p_txtError);
                    p_data_out = pDataOut;
                    return retorno;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    p_data_out = 0;
                    p_txtError = ex.Message;
                    return 0;
                }
                catch (TimeoutException te)
                {
                    p_data_out = 0;
                    p_txtError = te.Message;
                    return 0;
                }
                catch (Exception e)
                {
                    throw new COMException(e.Message);
                }
            }

            public int Generic(object pDataIN, out object pDataOUT)
            {
                object[] pData;
                // DBNull input becomes { "" }. Any other value is cast to object[] before the try,
                // so a wrong type escapes as an unwrapped InvalidCastException.
                if (pDataIN is System.DBNull)
                {
                    pData = new object[] { "" };
                }
                else
                {
                    pData = (object[])pDataIN;
                }
                try
                {
                    object[] pDataOut;
                    int retorno = com.Generic(pData, out pDataOut);
                    pDataOUT = pDataOut;
                    return retorno;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    // A channel error is reported with the inactivity message rather than its own
                    // text, and no reconnect is tried.
                    throw new COMException(ex.GetType().FullName + InactivityMessage);
                }
                catch (TimeoutException te)
                {
                    throw new COMException(te.GetType().FullName + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }
            public DateTime BuscarFechaServidor()
            {
                try
                {
                    return com.BuscarFechaServidor();
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    // From here on, messages join the type name and the text with two spaces,
                    // unlike the AS_ methods above.
                    throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
                }
                catch (TimeoutException te)
                {
                    throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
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
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
                }
                catch (TimeoutException te)
                {
                    throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
                }
                catch (Exception ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " + ex.Message);
                }
            }

            public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
                                                     out object pDataOUT)
            {
                try
                {
                    // The cast sits inside the try, so an argument that is not an array reaches
                    // the caller as a COMException naming System.InvalidCastException.
                    object[] pData = (object[])pArrPrograma;
                    object[] pDataOut;
                    com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                    pDataOUT = pDataOut;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
                }
                catch (TimeoutException te)
                {
                    throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

            public int GenerarRMT(object pDataIN)
            {
                try
                {
                    // Same pattern as BuscarPathProgramaArreglo: a wrong input type is reported as
                    // a COMException, and neither a channel error nor a timeout reconnects.
                    object[] pData = (object[])pDataIN;
                    return com.GenerarRMT(pData);
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
                }
                catch (TimeoutException te)
                {
                    throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

            public void AsignaEmpresa(object pDataIN)
            {
                try
                {
                    // The call returns nothing to check. Success is only the absence of an
                    // exception.
                    object[] pData = (object[])pDataIN;
                    com.AsignaEmpresa(pData);
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
                }
                catch (TimeoutException te)
                {
                    throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

            public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
            {
                try
                {
                    object[] pData = (object[])pDataIN;
                    object[] pDataOut;
                    int retorno = com.EjecutarSQL(pData, out pDataOut, out pStError);
                    pDataOUT = pDataOut;
                    return retorno;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    InicializaServer();
                    // The input is cast again after reconnecting, and the statement is resent
                    // once. An exception from this second call is not wrapped by this method.
                    object[] pData = (object[])pDataIN;
                    object[] pDataOut;
                    int retorno = com.EjecutarSQL(pData, out pDataOut, out pStError);
                    pDataOUT = pDataOut;
                    return retorno;
                }
                catch (TimeoutException te)
                {
                    // The statement may already have run on the server, so after a timeout it is
                    // not resent; the channel is reconnected and the timeout reported.
                    InicializaServer();
                    throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

            /// <summary>
            /// Handles failure the same way ProgramLogin does. Channel errors and timeouts give a 0
            /// return, a boxed 0 in pDataOut and the exception text in pStError, and no reconnect
            /// is tried.
            /// </summary>
            public int Procesar(object pDataIn, out object pDataOut, out string pStError)
            {
                try
                {
                    object[] pData = (object[])pDataIn;
                    object[] pDataOut0;
                    int retorno = com.Procesar(pData, out pDataOut0, out pStError);
                    pDataOut = pDataOut0;
                    return retorno;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException ex)
                {
                    pDataOut = 0;
                    pStError = ex.Message;
                    return 0;
                }
                catch (TimeoutException te)
                {
                    pDataOut = 0;
                    pStError = te.Message;
                    return 0;
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

            public int Progreso(object pDataIn, out object pDataOut, out string pStError)
            {
                try
                {
                    object[] pData = (object[])pDataIn;
                    object[] pDataOut0;
                    int retorno = com.Progreso(pData, out pDataOut0, out pStError);
                    pDataOut = pDataOut0;
                    return retorno;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    // Progreso resends once after a channel error and once after a timeout, each
                    // time after a fresh reconnect and login.
                    InicializaServer();
                    object[] pData = (object[])pDataIn;
                    object[] pDataOut0;
                    int retorno = com.Progreso(pData, out pDataOut0, out pStError);
                    pDataOut = pDataOut0;
                    return retorno;
                }
                catch (TimeoutException)
                {
                    InicializaServer();
                    object[] pData = (object[])pDataIn;
                    object[] pDataOut0;
                    int retorno = com.Progreso(pData, out pDataOut0, out pStError);
                    pDataOut = pDataOut0;
                    return retorno;
                }
                catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

            /// <summary>
            /// Appended after the exception type name when a timeout is reported, and by several
            /// methods when a channel error is reported. Its initializer runs before the
            /// constructor body.
            /// </summary>
            readonly string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

            /// <summary>
            /// COM activation through the ProgId needs a public parameterless constructor. The
            /// channel is not created here but by Set_Appserver.
            /// </summary>
            public KNmPreai()
            {
            }

            /// <summary>
            /// Rebuilds the channel from the saved host and port, then replays the saved login on
            /// the new session. A return of 1 is treated as a failed login and raised with the
            /// service's error text. ProgramLogin turns its own channel errors and timeouts into a
            /// return of 0, so those do not raise here, and the caller's resend then goes to the
            /// new channel.
            /// </summary>
            private void InicializaServer()
            {
                Set_Appserver(g_host, g_port);
                if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                {
                    throw new COMException(g_Txterror);
                }
            }

            /// <summary>
            /// The values are kept so InicializaServer can rebuild the channel later. Each call
            /// replaces the channel field and aborts the previous channel.
            /// </summary>
            public void Set_Appserver(string host, string port)
            {
                g_host = host;
                g_port = port;
                // The old channel is held aside until the new one is assigned. If building the new
                // channel throws, com keeps the old one. Abort drops the old channel at once
                // without waiting on it.
                ServiceReference.IKNmPreaiWCF previous = com;
                com = new ServiceWrapper<ServiceReference.IKNmPreaiWCF>(host, port).Channel;
                if (previous != null)
                {
                    ((IClientChannel)previous).Abort();
                }
            }

            private void OnChannelFaulted(object sender, EventArgs e)
            {
            }

            /// <summary>
            /// A null com, which means Set_Appserver never ran, makes this a no-op.
            /// </summary>
            public void Dispose()
            {
                if (com != null)
                {
                    // Close on a faulted WCF channel throws, so a faulted channel is aborted and
                    // the method returns. Otherwise Close ends the session normally.
                    if (((IClientChannel)com).State == CommunicationState.Faulted)
                    {
                        ((IClientChannel)com).Abort();
                        return;
                    }
                    ((IClientChannel)com).Close();
                }
            }
        }
        /// <summary>
        /// COM-visible interface for the members other than the AS_ ones, which reach COM through
        /// IAppServer and the class interface. Its member order sets the COM slot layout, so new
        /// members belong at the end.
        /// </summary>
        [GuidAttribute("AF3710C4-75B2-4707-A221-ADB26CCF354F"), ComVisible(true)]
        public interface IKNmPreai
        {
            void Set_Appserver(string host, string port);
            int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
            int Generic(object pDataIN, out object pDataOUT);
            DateTime BuscarFechaServidor();
            void ActualizarSalidas(string pStCodProg);
            void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
            int GenerarRMT(object pDataIN);
            void AsignaEmpresa(object pDataIN);
            int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
            int Procesar(object pDataIn, out object pDataOut, out string pStError);
            int Progreso(object pDataIn, out object pDataOut, out string pStError);

        }
}
