// Stand-in for the Addressables package (UnityEngine.AddressableAssets and
// UnityEngine.ResourceManagement.AsyncOperations): a load completes on a later frame with a new
// blank placeholder asset; nothing is downloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // The operation behind a handle; handles are structs that share it, as in the package.
    internal sealed class LoadOperation<T>
    {
        internal readonly string strKey;
        internal readonly int iFrameStarted = Time.frameCount;
        internal readonly List<Action<AsyncOperationHandle<T>>> listCompleted = new List<Action<AsyncOperationHandle<T>>>();
        internal AsyncOperationStatus status;
        internal T result;
        internal bool bReleased;

        internal LoadOperation(string key) { strKey = key; }

        internal void AddCompleted(Action<AsyncOperationHandle<T>> handler)
        {
            listCompleted.Add(handler);
            // A handler added after completion is called on the next step, as the package defers it.
            if (status != AsyncOperationStatus.None) Addressables.Pending.Add(() => CallCompleted());
        }

        internal bool CallCompleted()
        {
            if (bReleased) return true;
            Action<AsyncOperationHandle<T>>[] calls = listCompleted.ToArray();
            listCompleted.Clear();
            foreach (Action<AsyncOperationHandle<T>> a in calls) a(new AsyncOperationHandle<T>(this));
            return true;
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly LoadOperation<TObject> op;

        internal AsyncOperationHandle(LoadOperation<TObject> operation) { op = operation; }

        LoadOperation<TObject> Op
        {
            get
            {
                if (!IsValid()) throw new Exception("Attempting to use an invalid operation handle");
                return op;
            }
        }

        public bool IsValid() { return op != null && !op.bReleased; }
        public bool IsDone { get { return !IsValid() || op.status != AsyncOperationStatus.None; } }
        public TObject Result { get { return Op.result; } }
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { Op.AddCompleted(value); }
            remove { Op.listCompleted.Remove(value); }
        }

        internal void Release() { Op.bReleased = true; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // Work run at the package step: a load to finish (true when done) or a deferred callback.
        internal static readonly List<Func<bool>> Pending = new List<Func<bool>>();

        static Addressables()
        {
            EngineLoop.OnPackagesUpdate += Step;
            EngineLoop.OnReset += () => Pending.Clear();
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var op = new LoadOperation<TObject>(key?.ToString() ?? "");
            Pending.Add(() =>
            {
                if (Time.frameCount <= op.iFrameStarted) return false;
                if (op.bReleased) return true;
                op.result = (TObject)Placeholder(typeof(TObject), op.strKey);
                op.status = AsyncOperationStatus.Succeeded;
                return op.CallCompleted();
            });
            return new AsyncOperationHandle<TObject>(op);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { handle.Release(); }

        static void Step()
        {
            foreach (Func<bool> work in Pending.ToList())
                if (work()) Pending.Remove(work);
        }

        // A new blank asset each load, named as the asset file the key points at.
        static object Placeholder(Type type, string key)
        {
            string name = Path.GetFileNameWithoutExtension(key);
            if (type == typeof(GameObject))
                return BlankScene.NewBlank(name, true);
            if (typeof(Component).IsAssignableFrom(type))
                return BlankScene.NewBlank(name, true).AddComponent(type);
            if (type == typeof(Sprite))
            {
                var tex = new Texture2D { name = name };
                return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var obj = (Object)Activator.CreateInstance(type, true);
                obj.name = name;
                return obj;
            }
            // Not an engine asset (e.g. a Spine skin): made from its name if it takes one.
            return type.GetConstructor(new[] { typeof(string) }) != null ? Activator.CreateInstance(type, name) : Activator.CreateInstance(type, true);
        }
    }
}
