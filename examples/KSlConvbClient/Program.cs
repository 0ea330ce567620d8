/*
 * Logs in to the application server named by the first two arguments, using the third and fourth
 * as user and key, then prints the result code and error text. Only on code 0 does it print the
 * server date. It needs at least four arguments.
 */
using System;
using KSlConvbBD;

namespace KSlConvbClient
{
    /// <summary>
    /// Hace la parte del cliente COM: KSlConvbClient.exe servidor puerto usuario clave
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            KSlConvb kslConvb = new KSlConvb();
            kslConvb.Set_Appserver(args[0], args[1]);
            object datos;
            string txtError;
            int resultado = kslConvb.ProgramLogin(new object[] { args[2], args[3] }, out datos, out txtError);
            Console.WriteLine("Resultado: " + resultado + " Error: " + txtError);
            if (resultado == 0)
            {
                Console.WriteLine("Fecha del servidor: " + kslConvb.BuscarFechaServidor());
            }
            kslConvb.Dispose();
        }
    }
}
