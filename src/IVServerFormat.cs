/*
 * Data shapes shared with the game server, and the URLs requests go to. eErrorCode holds the
 * server's codes in the 100–300 ranges and client-made ones from 900. SvError takes its message
 * from the code's own name, so an error made on the client reads like its enum member, e.g.
 * NULL_OR_EMPTY. ABInfoList wraps an array of asset bundle names and hash versions.
 */
using System;

namespace IVServerFormat
{
    /// <summary>
    /// Error codes of the game server; the client adds the ones after the server's own.
    /// </summary>
    public enum eErrorCode
    {
        NONE = 0,
        BAD_REQUEST_VALIDATION = 100,
        NOT_MATCHED_USERDATA = 101,
        NOT_MATCHED_STAGE = 102,
        NOT_MATCHED_SPEC = 103,
        NOT_MATCHED_DG_DIFF = 104,
        NOT_ENOUGH_CURRENCY = 105,
        NOT_MATCHED_QUEST = 106,
        DUPLICATED_NAME = 107,
        NOT_ENOUGH_DG_JOIN = 108,
        EMPTY_DATA = 109,
        UNAUTHORIZED_ACCESS_TOKEN = 200,
        FORBIDDEN_OS = 201,
        FORBIDDEN_GAME_VERSION_FORMAT = 202,
        FORBIDDEN_GAME_VERSION = 203,
        FORBIDDEN_GAME_MAINTENANCE = 204,
        FORBIDDEN_BAN_USER = 205,
        FORBIDDEN_ACCESS_TOKEN = 206,
        MULTI_CONNECTION = 207,
        FORBIDDEN_NOT_ALLOWED = 208,
        UNABLE_REWARD = 300,
        COUPON_INVALID = 302,
        DB_ROLLBACK = 303,
        DEFAULT_INTERNAL_ERROR = 304,

        INVALID_USER = 900,
        UNKNOWN = 901,
        PARSE_ERROR = 902,
        DATA_ERROR = 903,
        NULL_OR_EMPTY = 904
    }

    [Serializable]
    public class SvError
    {
        public int status;
        public eErrorCode code;
        public string message;

        public SvError(eErrorCode ecode)
        {
            code = ecode;
            // Only code and message are filled here; status keeps its default of 0.
            message = ecode.ToString();
        }
    }

    [Serializable]
    public class ABInfo
    {
        public string Name;
        public string HashVersion;
    }

    [Serializable]
    public class ABInfoList
    {
        public ABInfo[] items;
    }

    public static class UrlApi
    {
        static string BaseUrl()
        {
            // The base comes from the GAME_SERVER_URL environment variable, with a built-in local
            // default; trailing slashes are trimmed and exactly one added back, so a base given
            // with or without a final slash joins "user/load" with a single slash.
            return (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/").TrimEnd('/') + "/";
        }

        public static string GetUrl(string api)
        {
            return BaseUrl() + api;
        }
        public static string GetAssetUrl(string file)
        {
            // Asset files sit under assets/ on the same base as the API calls.
            return BaseUrl() + "assets/" + file;
        }
    }
}
