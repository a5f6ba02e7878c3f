/*
 * Creates KSlRecla by its COM ProgId through late binding, so the class has to be registered for
 * COM, and drives it the way a COM host would. It points the object at an app server from the
 * group and key arguments, logs in the user, sends the remaining arguments as a single delta to
 * the provider and reads that provider's records back. It then prints the server date and disposes
 * the object.
 */
namespace Ejemplo
{
    using System;
    using System.Linq;
    using Microsoft.VisualBasic;
    using KSlReclaBD;

    // Hace la parte del host COM: crea KSlRecla por su ProgId, como VB o un script
    // Ejemplo.exe <grupo> <llave> <usuario> <proveedor> <registro>...
    class Program
    {
        static void Main(string[] args)
        {
            KSlRecla recla = (KSlRecla)Interaction.CreateObject("KSlReclaBD.KSlRecla");
            recla.Set_Appserver(args[0], args[1]);

            object dataOut;
            string txtError;
            int codigo = recla.ProgramLogin(new object[] { args[2] }, out dataOut, out txtError);
            Console.WriteLine("ProgramLogin: " + codigo + " " + txtError);
            if (codigo == 1)
            {
                return;
            }

            int errorCount;
            object ownerData = null;
            // Arguments from index 4 on are joined with newlines, so each one becomes one record
            // line.
            object resultado = recla.AS_ApplyUpdates(args[3], String.Join("\n", args.Skip(4)), -1, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: ErrorCount " + errorCount + "\n" + resultado);

            int recsOut;
            object parametros = DBNull.Value;
            // A Count of -1 means no limit and an empty CommandText matches every record, so this
            // reads back the whole provider.
            object registros = recla.AS_GetRecords(args[3], -1, out recsOut, 0, "", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: RecsOut " + recsOut + "\n" + registros);

            Console.WriteLine("BuscarFechaServidor: " + recla.BuscarFechaServidor());
            recla.Dispose();
        }
    }
}
