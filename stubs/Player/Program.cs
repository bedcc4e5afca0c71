// Stand-in for the Unity player: the start command. It makes the title object that holds MainMgr,
// runs frames on the engine stand-in's loop, and ends on Application.Quit() or after the game
// seconds given. As the player's own tap: --guest presses the guest login button when the login
// screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? s : 600f;
        bool bguest = args.Contains("--guest");

        var title = new GameObject("Title");
        title.AddComponent<MainMgr>();
        Button btnGuest = title.transform.Find("canvasMainParent/canvasMain/LoginPanels/btnGuest").GetComponent<Button>();
        GameObject goLogin = btnGuest.transform.parent.gameObject;
        bool bpressed = false;

        float end = Time.unscaledTime + seconds;
        while (!EngineLoop.IsQuit && Time.unscaledTime < end)
        {
            EngineLoop.Step();
            if (bguest && !bpressed && goLogin.activeInHierarchy && btnGuest.gameObject.activeInHierarchy)
            {
                Debug.Log("Player - presses the guest button");
                btnGuest.Press();
                bpressed = true;
            }
        }
        Debug.Log(EngineLoop.IsQuit ? "Player - the game quit" : $"Player - {seconds} game seconds passed");
        return 0;
    }
}
