// Stand-in for the Wwise Unity integration (AK.Wwise.Event, AkSoundEngine, AkBankManager): plays nothing,
// remembers states and RTPC values so they read back; names map to IDs by 32-bit FNV-1 of the lower-cased name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public class BaseType
    {
        public string name = "";
        public uint Id => AkSoundEngine.GetIDFromString(name);
        public bool IsValid() => !string.IsNullOrEmpty(name);
    }

    [Serializable]
    public class Event : BaseType
    {
        public uint Post(GameObject gameObject) => IsValid() ? AkSoundEngine.PostEvent(Id, gameObject) : 0;
    }
}

public enum AKRESULT { AK_NotImplemented = 0, AK_Success = 1, AK_Fail = 2 }

public static class AkSoundEngine
{
    static readonly Dictionary<uint, uint> states = new Dictionary<uint, uint>();
    static readonly Dictionary<uint, float> rtpcs = new Dictionary<uint, float>();
    static uint playingId;

    /// <summary>32-bit FNV-1 hash of the lower-cased name.</summary>
    public static uint GetIDFromString(string name)
    {
        uint h = 2166136261;
        foreach (char c in name.ToLowerInvariant()) {
            h *= 16777619;
            h ^= (byte)c;
        }
        return h;
    }

    /// <summary>Returns a new playing ID; nothing is played.</summary>
    public static uint PostEvent(uint eventId, GameObject gameObject) => ++playingId;
    public static uint PostEvent(string eventName, GameObject gameObject) => PostEvent(GetIDFromString(eventName), gameObject);

    public static AKRESULT SetState(uint stateGroup, uint state)
    {
        lock (states) states[stateGroup] = state;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(string stateGroup, string state) => SetState(GetIDFromString(stateGroup), GetIDFromString(state));

    /// <summary>The state last set in the group, 0 if none.</summary>
    public static AKRESULT GetState(uint stateGroup, out uint state)
    {
        lock (states) states.TryGetValue(stateGroup, out state);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(uint rtpcId, float value)
    {
        lock (rtpcs) rtpcs[rtpcId] = value;
        return AKRESULT.AK_Success;
    }

    /// <summary>The value last set for the RTPC, 0 if none.</summary>
    public static float GetRTPCValue(uint rtpcId)
    {
        lock (rtpcs) return rtpcs.TryGetValue(rtpcId, out var v) ? v : 0;
    }
}

public static class AkBankManager
{
    public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank) { }
    public static void UnloadBank(string name) { }
}
