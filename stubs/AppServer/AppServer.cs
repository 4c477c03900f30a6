// Stand-in del servidor de aplicaciones (servicio WCF IKNmNcunoWCF, contrato IAppServerContract),
// programa anfitrión que no se puede tener aquí. Cada respuesta se arma con lo que llegó en la
// llamada, para que el código de KNmNcuno corra de punta a punta.
// Uso: mono AppServer.exe [puerto]  (8090 si no se indica); termina al cerrarse su entrada estándar.
using System;
using System.ServiceModel;
using System.Text;
using KNmNcunoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmNcunoWCF : IAppServerContract
    {
        //	Hospedar
        //	--------
        //	Abre el servicio en net.tcp://localhost:{puerto}/KNmNcunoWCF
        public static ServiceHost Hospedar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KNmNcunoWCF));
            host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/KNmNcunoWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8090;
            ServiceHost host = Hospedar(puerto);
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + puerto + "/KNmNcunoWCF");
            Console.In.ReadToEnd();
            host.Close();
        }

        #region AppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Encoding.UTF8.GetBytes(CommandText);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            return "PrvTextQuery";
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = CommandText;
        }

        #endregion

        #region Web Service

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Falta el usuario";
                return 1;
            }
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Falta el código del programa");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
                throw new FaultException("Falta la empresa");
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        #endregion
    }
}
