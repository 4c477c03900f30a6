/*
 * Tests the KNmNcuno client the way a COM caller would use it, against the KNmNcunoWCF server
 * hosted in this same process on a free loopback port. xUnit creates a new instance of the class
 * for each test, so every test gets its own port, host and client, and Dispose closes the client
 * and drops the host. The server echoes its input, so each test checks what the client hands back:
 * return values, out and ref values, DBNull handling, and COMException messages. ReiniciarServidor
 * drops the host and hosts it again on the same port, which lets later tests check how the client
 * behaves when the server goes down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmNcunoBD;
using Xunit;

// Llama a KNmNcuno como lo haría un cliente COM, contra el stand-in del servidor hospedado en este proceso.
public class KNmNcunoTests : IDisposable
{
    /// <summary>
    /// This port is kept so that ReiniciarServidor can host again at the same address the client
    /// was given in the constructor.
    /// </summary>
    private readonly int puerto;
    private ServiceHost host;
    private readonly KNmNcuno kactus = new KNmNcuno();

    public KNmNcunoTests()
    {
        // Port 0 makes the OS pick a free port. The listener is stopped before hosting so that the
        // ServiceHost can bind that port.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        host = KNmNcunoWCF.Hospedar(puerto);
        kactus.Set_Appserver("localhost:" + puerto, "KNmNcunoWCF");
    }

    public void Dispose()
    {
        kactus.Dispose();
        host.Abort();
    }

    private void ReiniciarServidor()
    {
        // Abort ends the host at once, without a graceful close, so the session the client holds
        // is broken and its next call finds a dead channel.
        host.Abort();
        host = KNmNcunoWCF.Hospedar(puerto);
    }

    /// <summary>
    /// The password is fixed. Passing an empty usuario makes the server reject the login with
    /// "Falta el usuario".
    /// </summary>
    private int Login(string usuario, out string error)
    {
        object datos;
        return kactus.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
    }

    [Fact]
    public void ProgramLogin_Conecta_E_Inicia_Sesion_O_Devuelve_1_Con_El_Error_Del_Servidor()
    {
        object datos;
        string error;
        Assert.Equal(0, kactus.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out error));
        Assert.Equal(new object[] { "usuario", "clave" }, (object[])datos);
        // The server returns 1 whenever the first item is not a non-empty string.
        Assert.Equal(1, Login("", out error));
        Assert.Equal("Falta el usuario", error);
        // Sin conexión con el servidor, el login falla con el texto del error
        ReiniciarServidor();
        // Unlike the other methods, which throw COMException, a failed login is expected to come
        // back as 1 with the error text in the out string.
        Assert.Equal(1, Login("usuario", out error));
        Assert.NotEqual("", error);
    }

    [Fact]
    public void Generic_Devuelve_Los_Datos()
    {
        object datos;
        // The server returns the length of the array, 2, and echoes the array back as the out
        // data.
        Assert.Equal(2, kactus.Generic(new object[] { "empresa", 7 }, out datos));
        Assert.Equal(new object[] { "empresa", 7 }, (object[])datos);
    }

    [Fact]
    public void BuscarFechaServidor_Devuelve_La_Hora_Del_Servidor()
    {
        // The one-minute margin allows for the call's latency; client and server share this
        // machine's clock.
        Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_Y_AsignaEmpresa_Llevan_El_Error_Del_Servidor_Como_COMException()
    {
        kactus.ActualizarSalidas("NM001");
        kactus.AsignaEmpresa(new object[] { "01" });
        // A FaultException message from the server is expected to reach the caller unchanged as
        // the Message of a COMException.
        Assert.Equal("Falta el código del programa", Assert.Throws<COMException>(() => kactus.ActualizarSalidas("")).Message);
        Assert.Equal("Falta la empresa", Assert.Throws<COMException>(() => kactus.AsignaEmpresa(new object[] { "" })).Message);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_Devuelve_Los_Programas()
    {
        object datos;
        kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "usuario", out datos);
        Assert.Equal(new object[] { "NM001", "NM002" }, (object[])datos);
    }

    [Fact]
    public void GenerarRMT_Devuelve_La_Cantidad()
    {
        Assert.Equal(3, kactus.GenerarRMT(new object[] { "01", "2026", "12" }));
    }

    [Fact]
    public void EjecutarSQL_Devuelve_Los_Datos()
    {
        object datos;
        string error;
        Assert.Equal(0, kactus.EjecutarSQL(new object[] { "UPDATE NM_CONTR SET IND_ACTI = 'S'" }, out datos, out error));
        Assert.Equal(new object[] { "UPDATE NM_CONTR SET IND_ACTI = 'S'" }, (object[])datos);
        Assert.Equal("", error);
    }

    [Fact]
    public void AS_GetRecords_Devuelve_El_Paquete_Y_Los_Registros()
    {
        int registros;
        object parametros = new object[] { "01", "02" };
        object owner = "";
        object paquete = kactus.AS_GetRecords("PrvTextQuery", -1, out registros, 0, "SELECT * FROM NM_CONTR", ref parametros, ref owner);
        Assert.Equal("SELECT * FROM NM_CONTR", Encoding.UTF8.GetString((byte[])paquete));
        Assert.Equal(2, registros);
        // The server leaves Params untouched, but the test expects the ref parametros to come back
        // as an empty string rather than the array that was sent.
        Assert.Equal("", parametros);
    }

    [Fact]
    public void AS_ApplyUpdates_Sin_Errores_Devuelve_DBNull()
    {
        int errores;
        object owner = "";
        // The server returns null here, so this checks that the client turns a null result into
        // DBNull.Value.
        Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("PrvTextQuery", new byte[] { 1, 2 }, -1, out errores, ref owner));
        Assert.Equal(0, errores);
    }

    [Fact]
    public void AS_DataRequest_Y_AS_GetProviderNames()
    {
        Assert.Equal(2, kactus.AS_DataRequest("PrvTextQuery", new object[] { "a", "b" }));
        Assert.Equal("PrvTextQuery", kactus.AS_GetProviderNames());
    }

    [Fact]
    public void AS_GetParams_AS_RowRequest_Y_AS_Execute()
    {
        object owner = "usuario";
        Assert.Equal("usuario", kactus.AS_GetParams("PrvTextQuery", ref owner));
        Assert.Equal("fila", kactus.AS_RowRequest("PrvTextQuery", "fila", 1, ref owner));
        object parametros = "";
        kactus.AS_Execute("PrvTextQuery", "DELETE FROM NM_TEMP", ref parametros, ref owner);
        // The server writes the command text into OwnerData, so this checks that the client copies
        // the ref value back.
        Assert.Equal("DELETE FROM NM_TEMP", owner);
    }

    [Fact]
    public void DBNull_Se_Envia_Como_Un_Item_Vacio_Y_Un_Valor_Solo_Como_Arreglo()
    {
        object datos;
        // A DBNull argument is expected to travel as a one-item array holding "", so the server
        // counts 1 and echoes { "" }.
        Assert.Equal(1, kactus.Generic(DBNull.Value, out datos));
        Assert.Equal(new object[] { "" }, (object[])datos);
        Assert.Equal(1, kactus.AS_DataRequest("PrvTextQuery", DBNull.Value));

        int registros;
        object owner = "";
        object parametros = DBNull.Value;
        kactus.AS_GetRecords("PrvTextQuery", -1, out registros, 0, "SELECT 1", ref parametros, ref owner);
        Assert.Equal(1, registros);
        // A single non-array value is wrapped in a one-item array, so Params.Length, and with it
        // registros, is 1.
        parametros = "01";
        kactus.AS_GetRecords("PrvTextQuery", -1, out registros, 0, "SELECT 1", ref parametros, ref owner);
        Assert.Equal(1, registros);
    }

    [Fact]
    public void Tras_Caer_El_Servidor_Reconecta_Y_Vuelve_A_Iniciar_Sesion()
    {
        string error;
        Assert.Equal(0, Login("usuario", out error));
        ReiniciarServidor();

        int registros;
        object parametros = new object[] { "01" };
        object owner = "";
        // The login was made before the drop. The call must still succeed afterwards, so the
        // client has to reconnect by itself.
        object paquete = kactus.AS_GetRecords("PrvTextQuery", -1, out registros, 0, "SELECT 1", ref parametros, ref owner);
        Assert.Equal("SELECT 1", Encoding.UTF8.GetString((byte[])paquete));
        ReiniciarServidor();

        // En Mono la primera llamada tras caer el servidor falla con TimeoutException:
        // EjecutarSQL y AS_ApplyUpdates vuelven a conectar pero no repiten el envío
        object datos;
        Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error)).Message);
        // The retry runs on the channel that the failed call set up again, so it succeeds and
        // echoes the data.
        Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error));
        Assert.Equal(new object[] { "SELECT 2" }, (object[])datos);
        ReiniciarServidor();
        // The check looks for the exception type name inside the COMException message.
        Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => kactus.AS_ApplyUpdates("PrvTextQuery", new byte[] { 1 }, -1, out registros, ref owner)).Message);
    }

    [Fact]
    public void Tras_Caer_El_Servidor_Un_Login_Rechazado_Es_COMException()
    {
        string error;
        Assert.Equal(1, Login("", out error));
        ReiniciarServidor();
        object datos;
        // The message is the login rejection, not anything from EjecutarSQL. So the reconnection
        // is expected to repeat the earlier login with its empty user.
        Assert.Equal("Falta el usuario", Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error)).Message);
    }

    [Fact]
    public void Dispose_Cierra_La_Conexion()
    {
        kactus.Dispose();
        object datos;
        // The fixture's Dispose calls kactus.Dispose again after this test, so a second Dispose
        // must not throw.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out datos)).Message);
    }
}
