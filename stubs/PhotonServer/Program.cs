// Runs the stand-in Photon room server: dotnet run --project stubs/PhotonServer -- [port] (else env PHOTON_PORT, else 5055).
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port;
        if (!int.TryParse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PHOTON_PORT"), out port))
        {
            port = PhotonRoomServer.DefaultPort;
        }
        var server = new PhotonRoomServer(port);
        server.Start();
        Console.WriteLine("Photon stand-in room server listening on 127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }
}
