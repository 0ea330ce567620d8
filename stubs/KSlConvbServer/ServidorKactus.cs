// Stand-in para el servidor de aplicaciones Kactus: atiende IKSlConvbWCF con respuestas calculadas de lo que recibe.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KSlConvbBD.ServiceReference;

namespace KSlConvbServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKSlConvbWCF
    {
        private static string g_usuario, g_clave;

        /// <summary>
        /// Llamadas recibidas, una linea por llamada
        /// </summary>
        public static readonly List<string> Llamadas = new List<string>();

        private Dictionary<string, object> datos = new Dictionary<string, object>();

        public static void Main(string[] args)
        {
            Iniciar(Int32.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Servidor Kactus (stand-in) en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Abre el servicio en net.tcp://localhost:{pPuerto}/IKSlConvbWCF
        /// </summary>
        public static ServiceHost Iniciar(int pPuerto, string pStUsuario, string pStClave)
        {
            g_usuario = pStUsuario;
            g_clave = pStClave;
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IKSlConvbWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPuerto + "/IKSlConvbWCF");
            host.Open();
            return host;
        }

        private static void Registrar(string pStOperacion, params object[] pValores)
        {
            string linea = pStOperacion + "(" + String.Join(", ", pValores.Select(v => v ?? "null")) + ")";
            Console.WriteLine(linea);
            lock (Llamadas)
            {
                Llamadas.Add(linea);
            }
        }

        private static int Sentencia(string pStOperacion, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar(pStOperacion, String.Join(",", pDataIn));
            if (pDataIn.Length == 0 || "".Equals(pDataIn[0]))
            {
                pDataOut = new object[0];
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            this.datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, String.Join(",", Params));
            if (!this.datos.ContainsKey(ProviderName))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            RecsOut = Count;
            return this.datos[ProviderName];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            string valores = String.Join(",", Data);
            Registrar("AS_DataRequest", ProviderName, valores);
            return valores;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return String.Join(",", this.datos.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN[0]);
            if (pDataIN.Length > 1 && g_usuario.Equals(pDataIN[0]) && g_clave.Equals(pDataIN[1]))
            {
                pDataOUT = new object[] { pDataIN[0] };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", String.Join(",", pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", String.Join(",", pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + ".exe " + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", String.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", String.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Sentencia("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int LocalQuery(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Sentencia("LocalQuery", pDataIn, out pDataOut, out pStError);
        }

        public int ExecStoredProc(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Sentencia("ExecStoredProc", pDataIn, out pDataOut, out pStError);
        }
    }
}
