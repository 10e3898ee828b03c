/*
 * Makes the calls a COM client would make, in order. It points KSlParsl at HOST and PORT, logs in
 * as USER and prints the server's date. It then runs SQL and prints the result code, the error
 * text and the returned values joined by " | ". A COMException from any call ends the run, and
 * Dispose always runs afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace KSlParslBD.Ejemplo
{
    /// <summary>
    /// Does what a COM caller does: Ejemplo HOST PORT USER SQL.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var kSlParsl = new KSlParsl();
            try
            {
                object pDataOUT;
                string pStError;
                kSlParsl.Set_Appserver(args[0], args[1]);
                int resultado = kSlParsl.ProgramLogin(new object[] { args[2] }, out pDataOUT, out pStError);
                Console.WriteLine("ProgramLogin: " + resultado + " " + pStError);
                Console.WriteLine("BuscarFechaServidor: " + kSlParsl.BuscarFechaServidor());
                resultado = kSlParsl.EjecutarSQL(new object[] { args[3] }, out pDataOUT, out pStError);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + pStError + string.Join(" | ", (object[])pDataOUT));
            }
            catch (COMException error)
            {
                Console.WriteLine("COMException: " + error.Message);
            }
            finally
            {
                kSlParsl.Dispose();
            }
        }
    }
}
