// Does what the Delphi client does through COM: KBiEvalu as its application server.
// Usage: KBiEvaluExample.exe HOST PORT USER
using System;
using KBiEvaluBD;

namespace KBiEvaluExample
{
    class Program
    {
        static void Main(string[] args)
        {
            // Set_Appserver takes the host and port as given on the command line, and must come
            // before any call on servidor.
            var servidor = new KBiEvalu();
            servidor.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            // ProgramLogin returns a code; this line prints the first element of datos when datos
            // is an object array, and the error text otherwise.
            Console.WriteLine("ProgramLogin: " + servidor.ProgramLogin(new object[] { args[2], "" }, out datos, out error) + " " + (datos is object[] ? ((object[])datos)[0] : error));
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());

            object owner = null, parametros = DBNull.Value;
            int errores, registros;
            servidor.AS_ApplyUpdates("dspEjemplo", new byte[] { 1, 2, 3 }, 0, out errores, ref owner);
            // The cast throws InvalidCastException if the packet is not a byte array;
            // BitConverter.ToString then prints the bytes as hyphen-separated hex pairs.
            var paquete = (byte[])servidor.AS_GetRecords("dspEjemplo", -1, out registros, 0, null, ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + BitConverter.ToString(paquete));
            Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());

            Console.WriteLine("EjecutarSQL: " + servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error) + " " + ((object[])datos)[0]);
            servidor.Dispose();
        }
    }
}
