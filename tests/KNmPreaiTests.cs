/*
 * Checks with xUnit how KNmPreai behaves against the test server: what each call returns, how a
 * server fault reaches the caller, and what happens after the host is aborted or reopened. xUnit
 * builds a new instance for each test, so each test gets its own port, host and KNmPreai from the
 * constructor, and Dispose aborts that host. Drop aborts the host to cut the connection. Restart
 * also reopens a fresh host on the same port, whose sessions start logged out while the server's
 * static provider table keeps packets applied earlier. Tests use distinct provider names, so they
 * don't read each other's packets from that shared table.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPreaiBD;
using Xunit;

// Each test creates KNmPreai as the desktop client does and talks to the stand-in server, opened
// in-process on a free port. Under Mono the first call after the server goes away throws a
// TimeoutException, the next one an IOException.
public class KNmPreaiTests : IDisposable
{
    /// <summary>
    /// Expected end of the COMException message when a call fails after the connection is lost and
    /// is not retried; tests match it with EndsWith, so any text before it is accepted.
    /// </summary>
    const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    readonly int port;
    ServiceHost host;
    readonly KNmPreai server = new KNmPreai();

    public KNmPreaiTests()
    {
        // Binding to port 0 makes the OS pick a free port; the listener is stopped right after
        // reading it so the server host can bind the same number.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KNmPreaiWCF.KNmPreaiWCF.Open(port);
        server.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // Abort ends the host at once, even while client sessions are still open, instead of
        // waiting for them to close.
        host.Abort();
    }

    int Login(string user, out object dataOut, out string error)
    {
        return server.ProgramLogin(new object[] { user }, out dataOut, out error);
    }

    void LogIn()
    {
        object dataOut;
        string error;
        // Every other call faults on the test server until its session has logged in, so the tests
        // that use other calls start here.
        Assert.Equal(0, Login("ana", out dataOut, out error));
    }

    void Drop()
    {
        // Aborting the host cuts the client's open session without a reply, and nothing listens on
        // the port until Restart opens it again.
        host.Abort();
    }

    void Restart()
    {
        Drop();
        // Same port, so the address the client was given reaches the new host; its sessions start
        // logged out, and the static provider table still holds packets applied before.
        host = KNmPreaiWCF.KNmPreaiWCF.Open(port);
    }

    [Fact]
    public void ProgramLogin_LogsInAUserAndRefusesAnEmptyOne()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
        // An empty user is refused: the server returns 1, and its error text reaches the caller
        // unchanged.
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("Login refused: no user given", error);
    }

    [Fact]
    public void AS_ApplyUpdates_KeepsThePacketThat_AS_GetRecordsReadsBack()
    {
        LogIn();
        byte[] packet = { 1, 2, 3 };
        int errorCount, recsOut;
        object ownerData = null;
        // The server returns null here; the caller sees it as DBNull.Value.
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Clientes", packet, 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);

        object parameters = DBNull.Value;
        // DBNull.Value arrives at the server as a one-element array, so RecsOut, which is
        // Params.Length, is 1. OwnerData, set from the null CommandText, comes back as "".
        Assert.Equal(packet, server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
        Assert.Equal("", ownerData);
        // A single non-array value, 5, also arrives as one element, so recsOut stays 1.
        parameters = 5;
        server.AS_GetRecords("Clientes", -1, out recsOut, 0, "select", ref parameters, ref ownerData);
        Assert.Equal(1, recsOut);
        // Three elements give recsOut 3. The server leaves Params as it is, yet the caller's
        // parameters come back as "", and ownerData becomes the CommandText "select".
        parameters = new object[] { 1, "a", 3 };
        server.AS_GetRecords("Clientes", -1, out recsOut, 0, "select", ref parameters, ref ownerData);
        Assert.Equal(3, recsOut);
        Assert.Equal("", parameters);
        Assert.Equal("select", ownerData);
    }

    [Fact]
    public void ServerFault_ReachesTheCallerAsCOMExceptionWithItsText()
    {
        LogIn();
        int recsOut;
        object parameters = DBNull.Value, ownerData = null;
        // The server faults because nothing was applied under this provider; the caller gets a
        // COMException whose message carries the fault text with the provider name.
        COMException e = Assert.Throws<COMException>(
            () => server.AS_GetRecords("Desconocido", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Assert.Contains("Desconocido", e.Message);
    }

    [Fact]
    public void ProviderCalls_AnswerFromTheirInput()
    {
        LogIn();
        int errorCount;
        object ownerData = null;
        // Applying a packet adds the provider name to the static table, whose keys
        // AS_GetProviderNames joins with commas.
        server.AS_ApplyUpdates("Nombres", new byte[] { 1 }, 0, out errorCount, ref ownerData);
        Assert.Contains("Nombres", ((string)server.AS_GetProviderNames()).Split(','));
        ownerData = "datos";
        Assert.Equal("datos", server.AS_GetParams("Nombres", ref ownerData));
        Assert.Equal("fila", server.AS_RowRequest("Nombres", "fila", 0, ref ownerData));
        // The server returns Data.Length, so the result 1 shows that DBNull.Value arrived as a
        // one-element array.
        Assert.Equal(1, server.AS_DataRequest("Nombres", DBNull.Value));
        object parameters = null;
        // The server overwrites Params with the command text, and that value reaches the caller's
        // ref argument.
        server.AS_Execute("Nombres", "update", ref parameters, ref ownerData);
        Assert.Equal("update", parameters);
    }

    [Fact]
    public void CustomCalls_AnswerFromTheirInput()
    {
        LogIn();
        object dataOut;
        string error;
        object[] input = { "select", 1 };
        // DBNull.Value arrives as a one-element array holding "", which the server echoes: it
        // returns length 1 and sets dataOut to { "" }.
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
        server.BuscarPathProgramaArreglo(new object[] { "prog" }, "p", "t", "u", out dataOut);
        Assert.Equal(new object[] { "prog" }, dataOut);
        // Each of these returns the input length, 2 for { "select", 1 }, and the echoing calls
        // hand the same array back.
        Assert.Equal(2, server.GenerarRMT(input));
        Assert.Equal(2, server.EjecutarSQL(input, out dataOut, out error));
        Assert.Equal(input, dataOut);
        Assert.Equal(2, server.Procesar(input, out dataOut, out error));
        Assert.Equal(input, dataOut);
        Assert.Equal(2, server.Progreso(input, out dataOut, out error));
        Assert.Equal(input, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void BuscarFechaServidor_ActualizarSalidas_AsignaEmpresa_ReachTheServer()
    {
        LogIn();
        // The server runs in this process and returns its own DateTime.Now, so a window of ten
        // seconds either side covers the round trip.
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddSeconds(-10), DateTime.Now.AddSeconds(10));
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // The server logs each call to Console, with strings in quotes and arrays in braces; these
        // void calls are checked through that log.
        Console.SetOut(output);
        try
        {
            server.ActualizarSalidas("PRG01");
            server.AsignaEmpresa(new object[] { "EMP7" });
        }
        finally
        {
            // Restored in finally, so a throwing call does not leave Console redirected for later
            // tests.
            Console.SetOut(console);
        }
        Assert.Contains("ActualizarSalidas(\"PRG01\")", output.ToString());
        Assert.Contains("AsignaEmpresa({\"EMP7\"})", output.ToString());
    }

    [Fact]
    public void ProgramLogin_AfterADrop_Returns0WithTheErrorText()
    {
        LogIn();
        Drop();
        object dataOut;
        string error;
        // After the drop ProgramLogin does not throw: it returns 0 with dataOut 0 and a non-empty
        // error, so a result of 0 alone doesn't prove a successful login.
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void Procesar_AfterADrop_Returns0WithTheErrorText()
    {
        LogIn();
        Drop();
        object dataOut;
        string error;
        // Procesar answers the same way after a drop: result 0, dataOut 0 and a non-empty error.
        Assert.Equal(0, server.Procesar(new object[] { 1 }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void Generic_AfterADrop_ThrowsTheInactivityText()
    {
        LogIn();
        Drop();
        object dataOut;
        // Generic throws instead, with the inactivity text at the end of its message.
        COMException e = Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out dataOut));
        Assert.EndsWith(Inactivity, e.Message);
    }

    [Fact]
    public void AS_GetRecords_And_Progreso_ReconnectAndLogInAgainAfterADrop()
    {
        LogIn();
        int errorCount, recsOut;
        object ownerData = null, parameters = DBNull.Value;
        server.AS_ApplyUpdates("Reconexion", new byte[] { 9 }, 0, out errorCount, ref ownerData);
        Restart();
        // The read still returns { 9 }. The new host's session could only pass the login check by
        // logging in again, and the packet survived in the static table.
        Assert.Equal(new byte[] { 9 }, server.AS_GetRecords("Reconexion", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Restart();
        object dataOut;
        string error;
        // After a second restart Progreso also succeeds and echoes its input, returning the length
        // 1.
        Assert.Equal(1, server.Progreso(new object[] { 7 }, out dataOut, out error));
        Assert.Equal(new object[] { 7 }, dataOut);
    }

    [Fact]
    public void AS_ApplyUpdates_And_EjecutarSQL_AfterATimeout_ReconnectButDoNotResend()
    {
        LogIn();
        int errorCount, recsOut;
        object ownerData = null, parameters = DBNull.Value, dataOut;
        string error;
        server.AS_ApplyUpdates("Reenvio", new byte[] { 1 }, 0, out errorCount, ref ownerData);
        Restart();
        // The first call after the restart fails with the inactivity text. The read that follows
        // returns { 1 }, so packet { 2 } never reached the server.
        COMException e = Assert.Throws<COMException>(
            () => server.AS_ApplyUpdates("Reenvio", new byte[] { 2 }, 0, out errorCount, ref ownerData));
        Assert.EndsWith(Inactivity, e.Message);
        Assert.Equal(new byte[] { 1 }, server.AS_GetRecords("Reenvio", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Restart();
        // EjecutarSQL throws once after the restart; repeating the call succeeds and returns 1 for
        // the one-element input.
        Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "update" }, out dataOut, out error));
        Assert.Equal(1, server.EjecutarSQL(new object[] { "update" }, out dataOut, out error));
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        LogIn();
        server.Dispose();
        object dataOut;
        // After Dispose, a call fails with a COMException instead of reaching the server.
        Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out dataOut));
    }

    [Fact]
    public void Dispose_AfterADroppedConnection_DoesNotThrow()
    {
        LogIn();
        Drop();
        object dataOut;
        Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out dataOut));
        // Dispose must not throw after the connection was lost; the test passes only if this line
        // completes.
        server.Dispose();
    }
}
