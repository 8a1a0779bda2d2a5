// Stand-in for Steamworks.NET, the Steam API wrapper, which no registry serves here. Steam (the
// client, its sign-in and the Workshop) is a host program and is not rebuilt: this holds only the
// members the launcher calls, with the wrapper's names and signatures, and answers from the
// settings the README names, so the real package can take its place on Windows.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool s_initialized;
        private static readonly Dictionary<ulong, object> s_completedCalls = new Dictionary<ulong, object>();
        internal static readonly Dictionary<ulong, Action<object>> s_callResults = new Dictionary<ulong, Action<object>>();

        /// <summary>
        /// A Steam client counts as running when the stand-in's language setting is set.
        /// </summary>
        public static bool InitSafe()
        {
            s_initialized = !string.IsNullOrEmpty(Setting("STEAM_STANDIN_LANGUAGE"));
            return s_initialized;
        }

        /// <summary>
        /// Hands each completed call to the CallResult that waits for it.
        /// </summary>
        public static void RunCallbacks()
        {
            foreach (ulong call in new List<ulong>(s_completedCalls.Keys))
            {
                Action<object> dispatch;
                if (s_callResults.TryGetValue(call, out dispatch))
                {
                    object result = s_completedCalls[call];
                    s_completedCalls.Remove(call);
                    s_callResults.Remove(call);
                    dispatch(result);
                }
            }
        }

        internal static void Complete(SteamAPICall_t call, object result)
        {
            s_completedCalls[call.m_SteamAPICall] = result;
        }

        internal static string Setting(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }

        /// <summary>
        /// The wrapper throws when Steam is called before it was initialized.
        /// </summary>
        internal static void CheckInitialized()
        {
            if (!s_initialized)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            SteamAPI.CheckInitialized();
            return SteamAPI.Setting("STEAM_STANDIN_LANGUAGE");
        }
    }

    public static class SteamUtils
    {
        /// <summary>
        /// True when the stand-in's setting STEAM_STANDIN_BIGPICTURE is 1 or true.
        /// </summary>
        public static bool IsSteamInBigPictureMode()
        {
            SteamAPI.CheckInitialized();
            string setting = SteamAPI.Setting("STEAM_STANDIN_BIGPICTURE");
            return setting == "1" || string.Equals(setting, "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;

        private CallResult(APIDispatchDelegate func)
        {
            m_Func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                m_Func = func;
            }
            SteamAPI.s_callResults[hAPICall.m_SteamAPICall] = result => m_Func((T)result, false);
        }
    }
}
