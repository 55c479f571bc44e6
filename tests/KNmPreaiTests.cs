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
    const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    readonly string port;
    ServiceHost host;
    readonly KNmPreai server = new KNmPreai();

    public KNmPreaiTests()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = KNmPreaiWCF.KNmPreaiWCF.Open(int.Parse(port));
        server.Set_Appserver("localhost", port);
    }

    public void Dispose()
    {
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
        Assert.Equal(0, Login("ana", out dataOut, out error));
    }

    void Drop()
    {
        host.Abort();
    }

    void Restart()
    {
        host.Abort();
        host = KNmPreaiWCF.KNmPreaiWCF.Open(int.Parse(port));
    }

    [Fact]
    public void ProgramLogin_LogsInAUserAndRefusesAnEmptyOne()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("Login refused: no user given", error);
    }
}
