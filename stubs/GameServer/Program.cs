// The game server stand-in's command. Settings: GAME_SERVER_PORT (default 8080),
// GAME_SERVER_DATA (its data folder, default data/ beside the program),
// GAME_SERVER_SAVES (where users' saves are kept, default ./ServerSaves).
using System;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main()
    {
        int port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8080");
        string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
        string saves = Environment.GetEnvironmentVariable("GAME_SERVER_SAVES") ?? Path.Combine(Directory.GetCurrentDirectory(), "ServerSaves");
        using var server = new GameServer(port, data, saves);
        server.Start();
        Console.WriteLine($"Game server stand-in on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }
}
