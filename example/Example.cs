// Ejemplo: hace la parte de un cliente COM de KNmNcuno, contra el stand-in stubs/AppServer en el puerto 8090.
using System;
using System.Text;
using KNmNcunoBD;

/// <summary>
/// Assumes a server is already listening on localhost:8090, the default port of the AppServer
/// program.
/// </summary>
class Example
{
    static void Main()
    {
        KNmNcuno kactus = new KNmNcuno();
        kactus.Set_Appserver("localhost:8090", "KNmNcunoWCF");

        object datos;
        string error;
        Console.WriteLine("ProgramLogin: " + kactus.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out error));
        Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
        int cantidad = kactus.Generic(new object[] { "empresa", 1 }, out datos);
        // The cast to object[] needs Generic to hand back an array; the AppServer program echoes
        // the input, so this prints 2 and "empresa, 1".
        Console.WriteLine("Generic: " + cantidad + " -> " + string.Join(", ", (object[])datos));

        int registros;
        object parametros = new object[] { "01", "02" };
        object owner = "";
        // Against the AppServer program the packet is the UTF-8 bytes of the command text, and
        // registros is the number of parameters sent, here 2.
        byte[] paquete = (byte[])kactus.AS_GetRecords("PrvTextQuery", -1, out registros, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref owner);
        Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(paquete) + " (" + registros + " registros)");

        kactus.Dispose();
    }
}
