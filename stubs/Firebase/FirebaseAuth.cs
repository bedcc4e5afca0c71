// Stand-in for Firebase Authentication, anonymous sign-in only. The signed-in user's id is kept in a
// file under Application.persistentDataPath, as the SDK keeps it on a device across starts.
// The ID token is an unsigned JWT-shaped string whose payload carries user_id (read by the game server stand-in).
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Firebase.Auth
{
    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        static readonly object objLock = new object();
        static string UserFile { get { return Path.Combine(Application.persistentDataPath, "firebase_auth_user"); } }

        public FirebaseUser CurrentUser
        {
            get
            {
                lock (objLock)
                {
                    string uid = File.Exists(UserFile) ? File.ReadAllText(UserFile).Trim() : "";
                    return uid.Length == 0 ? null : new FirebaseUser(uid);
                }
            }
        }

        /// <summary>The anonymous user already signed in on this device, or a new one.</summary>
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            lock (objLock)
            {
                FirebaseUser user = CurrentUser;
                if (user == null)
                {
                    user = new FirebaseUser(Guid.NewGuid().ToString("N"));
                    File.WriteAllText(UserFile, user.UserId);
                }
                return Task.FromResult(user);
            }
        }
    }

    public sealed class FirebaseUser
    {
        public string UserId { get; }

        internal FirebaseUser(string uid) { UserId = uid; }

        public Task<string> TokenAsync(bool forceRefresh)
        {
            string header = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}");
            string payload = Base64Url(JsonConvert.SerializeObject(new { user_id = UserId, iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds() }));
            return Task.FromResult(header + "." + payload + ".");
        }

        static string Base64Url(string json)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
