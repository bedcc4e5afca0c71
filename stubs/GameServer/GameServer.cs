// Stand-in for the game's server: an HttpListener on 127.0.0.1 that keeps each user's save (by the
// user id in the sign-in stand-in's token) and answers from what was saved or from its data folder.
// Errors go out as the client reads them: HTTP 4xx/5xx with {"status","code","message"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class GameServer : IDisposable
{
    // The client's eErrorCode values.
    const int BAD_REQUEST_VALIDATION = 100, NOT_MATCHED_STAGE = 102, NOT_MATCHED_QUEST = 106, EMPTY_DATA = 109;
    const int UNAUTHORIZED_ACCESS_TOKEN = 200, FORBIDDEN_GAME_MAINTENANCE = 204;

    readonly HttpListener listener = new HttpListener();
    readonly string strData;
    readonly string strSaves;
    readonly object objLock = new object();
    Thread thread;

    public int Port { get; }

    public GameServer(int port, string dataDir, string savesDir)
    {
        Port = port;
        strData = dataDir;
        strSaves = savesDir;
        Directory.CreateDirectory(savesDir);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public void Start()
    {
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true };
        thread.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            try
            {
                lock (objLock) Handle(ctx);
            }
            catch (Exception e)
            {
                Reply(ctx, 500, Error(500, 304, e.Message));
            }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath.Trim('/');
        Console.WriteLine($"[server] {ctx.Request.HttpMethod} /{path}");
        if (path.StartsWith("assets/"))
        {
            string file = Path.Combine(strData, path);
            if (!File.Exists(file)) { Reply(ctx, 404, Error(404, EMPTY_DATA, "no file")); return; }
            ReplyBytes(ctx, 200, File.ReadAllBytes(file));
            return;
        }

        JObject info = ReadData("gameinfo.json");
        if (info.Value<bool>("maintenance"))
        {
            Reply(ctx, 403, Error(403, FORBIDDEN_GAME_MAINTENANCE, "maintenance"));
            return;
        }
        string uid = UserId(ctx.Request.Headers["Access-Token"]);
        if (uid == null)
        {
            Reply(ctx, 401, Error(401, UNAUTHORIZED_ACCESS_TOKEN, "no valid access token"));
            return;
        }
        string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
        switch (path)
        {
            case "user/load": Reply(ctx, 200, LoadUser(uid)); break;
            case "user/save": Reply(ctx, 200, SaveUser(uid, JObject.Parse(body))); break;
            case "game/info": Reply(ctx, 200, info); break;
            case "game/notice": Reply(ctx, 200, ReadData("notice.json")); break;
            case "user/stage": StageMove(ctx, uid, JObject.Parse(body)); break;
            case "mission": ClearMission(ctx, uid); break;
            default: Reply(ctx, 404, Error(404, EMPTY_DATA, "no api " + path)); break;
        }
    }

    // The token is an unsigned JWT whose payload holds user_id.
    static string UserId(string token)
    {
        string[] parts = token?.Split('.');
        if (parts == null || parts.Length < 2) return null;
        try
        {
            string b64 = parts[1].Replace('-', '+').Replace('_', '/');
            b64 = b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
            string uid = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(b64))).Value<string>("user_id");
            return string.IsNullOrEmpty(uid) || uid.Any(c => !char.IsLetterOrDigit(c)) ? null : uid;
        }
        catch (Exception) { return null; }
    }

    JObject ReadData(string name)
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(strData, name)));
    }

    string SavePath(string uid) { return Path.Combine(strSaves, uid + ".json"); }

    // A user never saved gets the first-start data.
    JObject Saved(string uid)
    {
        return File.Exists(SavePath(uid)) ? JObject.Parse(File.ReadAllText(SavePath(uid))) : ReadData("newuser.json");
    }

    void Keep(string uid, JObject save)
    {
        File.WriteAllText(SavePath(uid), save.ToString(Formatting.Indented));
    }

    JObject LoadUser(string uid)
    {
        JObject save = Saved(uid);
        Keep(uid, save);
        JObject reply = (JObject)save.DeepClone();
        reply["serverTime"] = DateTime.UtcNow;
        return reply;
    }

    JObject SaveUser(string uid, JObject data)
    {
        JObject save = Saved(uid);
        foreach (JProperty p in data.Properties())
            if (p.Value.Type != JTokenType.Null) save[p.Name] = p.Value;
        Keep(uid, save);
        return new JObject { ["mailCount"] = ((JArray)ReadData("mail.json")["mails"]).Count };
    }

    // A cleared stage may move the player on by one stage at the most.
    void StageMove(HttpListenerContext ctx, string uid, JObject req)
    {
        JObject save = Saved(uid);
        JObject user = (JObject)save["playUser"];
        int savedClear = user.Value<int>("clearStage");
        int cur = req.Value<int>("curStage"), clear = req.Value<int>("clearStage");
        if (req.Value<bool>("isClear") && (clear > Math.Max(savedClear, cur) + 1 || cur < 101))
        {
            Reply(ctx, 400, Error(400, NOT_MATCHED_STAGE, "stage does not match"));
            return;
        }
        user["curStage"] = req.Value<bool>("isClear") ? cur + 1 : cur;
        user["clearStage"] = Math.Max(savedClear, clear);
        Keep(uid, save);
        Reply(ctx, 200, new JObject { ["curStage"] = user["curStage"], ["clearStage"] = user["clearStage"] });
    }

    // The current mission is claimed when the saved records meet its condition.
    void ClearMission(HttpListenerContext ctx, string uid)
    {
        JObject save = Saved(uid);
        JObject total = (JObject)save["playRecordTotal"];
        JObject user = (JObject)save["playUser"];
        int lv = total.Value<int>("missionLv");
        JObject mission = ((JArray)ReadData("mission.json")["missions"]).Cast<JObject>().FirstOrDefault(m => m.Value<int>("id") == lv);
        if (mission == null)
        {
            Reply(ctx, 400, Error(400, EMPTY_DATA, "no mission " + lv));
            return;
        }
        int value = mission.Value<int>("condValue");
        bool met;
        switch (mission.Value<string>("condType"))
        {
            case "MonsterCnt": met = total.Value<int>("monsterKill") >= value; break;
            case "StageClear": met = Math.Max(user.Value<int>("clearStage"), user.Value<int>("curStage")) > value; break;
            case "GachaWeapon": met = total.Value<int>("gachaWeaponCnt") >= value; break;
            case "PlayTimeM": met = total.Value<int>("playTime") >= value; break;
            case "PlayerLv": met = user.Value<int>("playerLv") >= value; break;
            default: met = false; break;
        }
        if (!met)
        {
            Reply(ctx, 400, Error(400, NOT_MATCHED_QUEST, "mission not met"));
            return;
        }
        JObject goods = (JObject)(save["playCurrency"]["goods"] ??= new JObject());
        foreach (JObject rew in (JArray)mission["rewards"])
        {
            string id = rew.Value<string>("rewardId");
            BigInteger have = goods[id] == null ? BigInteger.Zero : BigInteger.Parse(goods[id].ToString());
            goods[id] = JToken.Parse((have + BigInteger.Parse(rew["rewardCount"].ToString())).ToString());
        }
        total["missionLv"] = lv + 1;
        Keep(uid, save);
        Reply(ctx, 200, new JObject { ["playCurrency"] = save["playCurrency"] });
    }

    static JObject Error(int status, int code, string message)
    {
        return new JObject { ["status"] = status, ["code"] = code, ["message"] = message };
    }

    static void Reply(HttpListenerContext ctx, int status, JObject body)
    {
        ctx.Response.ContentType = "application/json";
        ReplyBytes(ctx, status, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
    }

    static void ReplyBytes(HttpListenerContext ctx, int status, byte[] bytes)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }
}
