/*
 * Hands out shared yield instructions so coroutines reuse one object per wait instead of
 * allocating a new one each time. Entries are created on the first request and never removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class YieldInstructionCache
{
    public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
    public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();
    /// <summary>
    /// Uses exact float equality, so durations that differ only by rounding get separate
    /// WaitForSeconds entries.
    /// </summary>
    private class FloatComparer : IEqualityComparer<float>
    {
        bool IEqualityComparer<float>.Equals(float x, float y)
        {
            return x == y;
        }

        int IEqualityComparer<float>.GetHashCode(float obj)
        {
            return obj.GetHashCode();
        }
    }

    private static readonly Dictionary<float, WaitForSeconds> _timeInterval = new Dictionary<float, WaitForSeconds>(new FloatComparer());
    /// <summary>
    /// Keyed by delegate equality, so only the same method on the same target reuses an entry. A
    /// new capturing lambda on each call adds a new entry.
    /// </summary>
    private static readonly Dictionary<Func<bool>, WaitUntil> _waitUntil = new Dictionary<Func<bool>, WaitUntil>();

    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        WaitForSeconds wfs;
        if (!_timeInterval.TryGetValue(seconds, out wfs))
            _timeInterval.Add(seconds, wfs = new WaitForSeconds(seconds));
        return wfs;
    }

    public static WaitUntil WaitUntil(Func<bool> func)
    {
        WaitUntil wfs;
        if (!_waitUntil.TryGetValue(func, out wfs))
            _waitUntil.Add(func, wfs = new WaitUntil(func));
        return wfs;
    }
}
