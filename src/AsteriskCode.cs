using System;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// The server protocol's body codec: plain JSON in UTF-8, with Newtonsoft's defaults (public fields
/// and properties, BigInteger as a JSON integer, dictionary keys as strings).
/// </summary>
public static class AsteriskCode
{
    public static byte[] EncodeJson(object obj)
    {
        return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
    }

    /// <summary>
    /// An empty or "null" body gives null. A body that is not JSON throws, and the caller retries.
    /// </summary>
    public static object DecodeJson(string json, Type type)
    {
        if (string.IsNullOrWhiteSpace(json))
            return null;

        return JsonConvert.DeserializeObject(json, type);
    }
}
