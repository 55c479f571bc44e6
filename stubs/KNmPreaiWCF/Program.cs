// Stand-in for the application server, a whole server program that can't be had here. It hosts
// the contract IKNmPreaiWCF at net.tcp://localhost:PORT/KNmPreaiWCF, writes one line per call and
// answers each call from its own input. A session must log in before any other call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmPreaiBD.ServiceReference;

namespace KNmPreaiWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPreaiWCF : IKNmPreaiWCF
    {
        // Packets applied by any session, by provider name.
        static readonly Dictionary<string, object> providers = new Dictionary<string, object>();
        bool loggedIn;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmPreaiWCF));
            host.AddServiceEndpoint(typeof(IKNmPreaiWCF), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + port + "/KNmPreaiWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("KNmPreaiWCF stand-in listening on port " + args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        static string Show(object value)
        {
            if (value == null) return "null";
            if (value is string) return "\"" + value + "\"";
            if (value is Array) return "{" + string.Join(",", ((Array)value).Cast<object>().Select(Show)) + "}";
            return value.ToString();
        }

        void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (!loggedIn && operation != "ProgramLogin")
            {
                throw new FaultException(operation + ": the session has not logged in");
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers) providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object data;
            lock (providers)
            {
                if (!providers.TryGetValue(ProviderName, out data))
                {
                    throw new FaultException("No data kept for provider " + ProviderName);
                }
            }
            RecsOut = Params.Length;
            OwnerData = CommandText;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers) return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Login refused: no user given";
                return 1;
            }
            loggedIn = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            return Echo(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Procesar", (object)pDataIn);
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Progreso", (object)pDataIn);
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        static int Echo(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }
}
