// Does the desktop client's part: Example.exe HOST PORT USER logs in to the application server
// through KNmPreai, applies a small packet to a provider, reads it back and asks the server's date.
using System;
using System.Text;
using KNmPreaiBD;

class Example
{
    static void Main(string[] args)
    {
        KNmPreai server = new KNmPreai();
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int result = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " error: " + error);
        if (result == 0)
        {
            byte[] packet = Encoding.UTF8.GetBytes("1;Ana;Bogota");
            int errorCount, recsOut;
            object ownerData = null;
            object parameters = DBNull.Value;
            server.AS_ApplyUpdates("Clientes", packet, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + Encoding.UTF8.GetString(packet) + " errors: " + errorCount);
            byte[] read = (byte[])server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(read));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        }
        server.Dispose();
    }
}
