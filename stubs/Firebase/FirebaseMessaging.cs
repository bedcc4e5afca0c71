// Stand-in for Firebase Cloud Messaging: handlers can be added, but nothing sends pushes to this
// device, so the events are never raised.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
#pragma warning disable CS0067
        /// <summary>
        /// Adding a handler here starts nothing, whereas in the Firebase SDK the first handler
        /// added sets up messaging and requests a registration token.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
#pragma warning restore CS0067
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public sealed class FirebaseMessage
    {
        public FirebaseNotification Notification { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public sealed class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }
}
