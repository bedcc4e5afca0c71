// Stand-in for Unity Mobile Notifications (Android): a device that records the channels registered,
// the notifications scheduled and those cancelled, read through the public lists. Nothing is shown.
// The records are cleared on EngineLoop.Reset, as a new start of the player.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public enum Importance { Default = 3, High = 4 }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }

        public AndroidNotificationChannel(string id, string name, string description, Importance importance)
        {
            Id = id;
            Name = name;
            Description = description;
            Importance = importance;
        }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }
    }

    /// <summary>A notification handed to the device: its id, channel and content.</summary>
    public sealed class ScheduledNotification
    {
        public int Id { get; }
        public string ChannelId { get; }
        public AndroidNotification Notification { get; }

        internal ScheduledNotification(int id, string channelId, AndroidNotification notification)
        {
            Id = id;
            ChannelId = channelId;
            Notification = notification;
        }
    }

    public static class AndroidNotificationCenter
    {
        static readonly object objLock = new object();
        static readonly List<AndroidNotificationChannel> listChannels = new List<AndroidNotificationChannel>();
        static readonly List<ScheduledNotification> listScheduled = new List<ScheduledNotification>();
        static int iLastId;

        static AndroidNotificationCenter()
        {
            EngineLoop.OnReset += () =>
            {
                lock (objLock)
                {
                    listChannels.Clear();
                    listScheduled.Clear();
                    iLastId = 0;
                }
            };
        }

        /// <summary>Registered channels; registering an id again updates that channel.</summary>
        public static IReadOnlyList<AndroidNotificationChannel> Channels { get { lock (objLock) return listChannels.ToArray(); } }
        /// <summary>Notifications scheduled and not cancelled.</summary>
        public static IReadOnlyList<ScheduledNotification> Scheduled { get { lock (objLock) return listScheduled.ToArray(); } }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            lock (objLock)
            {
                listChannels.RemoveAll(c => c.Id == channel.Id);
                listChannels.Add(channel);
            }
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            lock (objLock)
            {
                var sent = new ScheduledNotification(++iLastId, channelId, notification);
                listScheduled.Add(sent);
                return sent.Id;
            }
        }

        public static void CancelAllNotifications()
        {
            lock (objLock)
            {
                listScheduled.Clear();
            }
        }
    }
}
