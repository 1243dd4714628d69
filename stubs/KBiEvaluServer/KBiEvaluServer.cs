// Stand-in for the Kactus KBiEvalu WCF server, which is not part of this repository.
// Hosts IKBiEvaluWCF at net.tcp://127.0.0.1:PORT/IKBiEvaluWCF, one instance a session,
// prints one line for each call and answers from each request, with no database behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiEvaluBD.ServiceReference;

namespace KBiEvaluServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBiEvaluService : IKBiEvaluWCF
    {
        public static readonly List<string> Registro = new List<string>();
        static readonly Dictionary<string, object> Datos = new Dictionary<string, object>();
        static readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();

        string usuario;
        object empresa;

        static void Main(string[] args)
        {
            Console.WriteLine("KBiEvaluServer en " + Abrir(args[0]).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(string pStPuerto)
        {
            var host = new ServiceHost(typeof(KBiEvaluService));
            host.AddServiceEndpoint(typeof(IKBiEvaluWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + pStPuerto + "/IKBiEvaluWCF");
            host.Open();
            return host;
        }

        void Imprimir(string linea)
        {
            lock (Registro)
                Registro.Add(linea);
            Console.WriteLine(linea);
        }

        void Llamada(string linea)
        {
            Imprimir(linea);
            if (usuario == null)
                throw new FaultException("Sesion sin ProgramLogin: " + linea);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("ProgramLogin");
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacio";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Imprimir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates " + ProviderName);
            lock (Datos)
                Datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords " + ProviderName);
            object datos;
            lock (Datos)
                if (!Datos.TryGetValue(ProviderName, out datos))
                    throw new FaultException("Proveedor sin datos: " + ProviderName);
            RecsOut = 1;
            return datos;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (Datos)
                return string.Join(",", Datos.Keys);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute " + ProviderName + " " + CommandText);
            lock (Parametros)
                Parametros[ProviderName] = Params;
            OwnerData = CommandText;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams " + ProviderName);
            lock (Parametros)
                return Parametros[ProviderName];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest " + ProviderName);
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest " + ProviderName);
            return Data[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL " + pDataIN[0]);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa: la empresa de " + usuario + " es " + pDataIN[0]);
            empresa = pDataIN[0];
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas: salida de " + pStCodProg + " por " + usuario + " en " + empresa);
        }
    }
}
