using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A running game against the game server stand-in on this machine, started as the start command
/// starts it: the title object with MainMgr.
/// </summary>
public abstract class GameTestBase : TestBase
{
    protected readonly GameServer server;
    protected readonly string strSaves;
    protected readonly string strServerData;

    protected GameTestBase()
    {
        strSaves = Path.Combine(strDataPath, "server");
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The server's data folder is copied, so a test can change what the server answers.
        strServerData = Path.Combine(strDataPath, "serverdata");
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(strServerData, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        server = new GameServer(port, strServerData, strSaves);
        server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", $"http://127.0.0.1:{port}/");
        Restart();
    }

    public override void Dispose()
    {
        Restart();
        server.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// The app closes: its objects and the game's own session state go, the device's files stay.
    /// </summary>
    protected void Restart()
    {
        var single = new GameObject().AddComponent<SingleMgr>();
        single.ResetAll();
        single.FinalizeSDK();
        SvConnectManager.Instance.ResetAll();
        EngineLoop.Reset();
        SingleMgr.RemoveInstance();
        SvConnectManager.RemoveInstance();
        CoverCamera.RemoveInstance();
        DataHandler.InitPlayData();
        Time.timeScale = 1f;
        CreatureBase.SetBattlePause(true);
        // The battle's static state starts again as in a new process.
        typeof(BattleMgr).GetProperty("doNotInterupt").SetValue(null, false);
        typeof(BattleMgr).GetProperty("I_InitCos").SetValue(null, 1);
    }

    protected static Button GuestButton(GameObject title)
    {
        return title.transform.Find("canvasMainParent/canvasMain/LoginPanels/btnGuest").GetComponent<Button>();
    }

    /// <summary>
    /// Starts the game; a new player presses the guest button when the login screen shows.
    /// Returns once the battle plays.
    /// </summary>
    protected GameObject StartGame(bool bguest)
    {
        var title = new GameObject("Title");
        title.AddComponent<MainMgr>();
        if (bguest)
        {
            Button guest = GuestButton(title);
            if (!EngineLoop.RunUntil(() => guest.gameObject.activeInHierarchy, 10f))
                throw new Exception("no login screen");
            guest.Press();
        }
        if (!EngineLoop.RunUntil(() => GameObject.Find("InGame") != null && !CreatureBase.GetBattlePause(), 30f))
            throw new Exception("the game did not enter play");
        return title;
    }
}
