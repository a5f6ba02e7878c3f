// Stand-in del servidor de aplicaciones IKSlReclaWCF, que no se puede tener aqui: guarda registros
// de texto en memoria por proveedor y no corre SQL. KSlReclaWCF.exe <direccion> lo abre.
namespace KSlReclaWCF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KSlReclaBD.ServiceReference;

    // Mono solo manda al cliente el texto de una FaultException con IncludeExceptionDetailInFaults
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKSlReclaWCF
    {
        // Un solo almacen para todas las sesiones: proveedor -> registros
        static readonly Dictionary<string, List<string>> almacen = new Dictionary<string, List<string>>();

        private string usuario;

        public static ServiceHost Abrir(string address)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKSlReclaWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Abrir(args[0]);
            Console.WriteLine("KSlReclaWCF escucha en " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Sesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesion no iniciada");
            }
        }

        // Corre la accion sobre los registros del proveedor (vacios si no existe) bajo el lock
        private static R Registros<R>(string proveedor, bool crear, Func<List<string>, R> accion)
        {
            lock (almacen)
            {
                List<string> lista;
                if (!almacen.TryGetValue(proveedor, out lista))
                {
                    lista = new List<string>();
                    if (crear)
                    {
                        almacen[proveedor] = lista;
                    }
                }
                return accion(lista);
            }
        }

        private static void Agregar(string proveedor, IEnumerable<string> textos)
        {
            Registros(proveedor, true, lista => { lista.AddRange(textos); return 0; });
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            List<string> rechazados = Registros(ProviderName, true, lista =>
            {
                List<string> malos = new List<string>();
                foreach (string linea in Convert.ToString(Delta).Split('\n'))
                {
                    if (lista.Contains(linea))
                    {
                        malos.Add(linea);
                    }
                    else
                    {
                        lista.Add(linea);
                    }
                }
                return malos;
            });
            ErrorCount = rechazados.Count;
            return rechazados.Count == 0 ? null : string.Join("\n", rechazados);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object[] filtros = Params ?? new object[0];
            List<string> hallados;
            lock (almacen)
            {
                List<string> lista;
                if (!almacen.TryGetValue(ProviderName, out lista))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                hallados = lista.Where(r => r.Contains(CommandText) && filtros.All(p => r.Contains(Convert.ToString(p))))
                    .Take(Count < 0 ? int.MaxValue : Count).ToList();
            }
            RecsOut = hallados.Count;
            return string.Join("\n", hallados);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Registros(ProviderName, false, lista =>
                string.Join("\n", Data.Select(d => Convert.ToString(d)).Where(lista.Contains)));
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (almacen)
            {
                return string.Join(";", almacen.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return Registros(ProviderName, false, lista => lista.Count);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Registros(ProviderName, false, lista => lista.IndexOf(Convert.ToString(Row)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Params = Registros(ProviderName, false, lista => lista.RemoveAll(r => r.Contains(CommandText)));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN == null || pDataIN.Length == 0 ? null : Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(user))
            {
                pDataOUT = null;
                pStError = "Usuario no valido";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 2;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN.Reverse().Select(d => (object)Convert.ToString(d)).ToArray();
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Programa vacio");
            }
            Agregar("SALIDAS", new[] { pStCodProg });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            Agregar("RMT", pDataIN.Select(d => Convert.ToString(d)));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            Agregar("EMPRESAS", new[] { usuario + "=" + pDataIN[0] });
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            string sentencia = Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(sentencia))
            {
                pDataOUT = null;
                pStError = "Sentencia vacia";
                return 0;
            }
            Agregar("SQL", new[] { sentencia });
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 1;
        }
    }
}
