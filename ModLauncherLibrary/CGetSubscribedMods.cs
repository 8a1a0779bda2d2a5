/*
 * Builds the launcher's Mod entries for subscribed Workshop items from Steam. GetSubscribedMods
 * gets the subscribed ids and has QueryDetails fetch their details in one query, keyed by
 * published id. It then turns each installed item with a .XComMod file at the top of its folder
 * into a Mod: the title and description come from those details, and the ID and flags come from
 * the file. QueryDetails blocks the calling thread while it runs Steam callbacks until the answer
 * arrives or the wait ends, so Steam must be initialized first.
 */
using Steamworks;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace ModLauncherLibrary
{
    /// <summary>
    /// Lists the player's subscribed Workshop items as mods, through Steam.
    /// </summary>
    public static class CGetSubscribedMods
    {
        /// <summary>
        /// One mod for each subscribed, installed item that holds a .XComMod file; it is ready when
        /// Steam's details for it came back OK.
        /// </summary>
        public static List<Mod> GetSubscribedMods()
        {
            List<Mod> mods = new List<Mod>();
            uint count = SteamUGC.GetNumSubscribedItems();
            if (count == 0)
            {
                return mods;
            }

            PublishedFileId_t[] items = new PublishedFileId_t[count];
            // Steam may fill fewer entries than asked for, so count is replaced and the loops
            // below read only filled entries.
            count = SteamUGC.GetSubscribedItems(items, count);
            Dictionary<ulong, SteamUGCDetails_t> details = QueryDetails(items, count);

            for (uint i = 0; i < count; i++)
            {
                ulong sizeOnDisk;
                string folder;
                uint timeStamp;
                if (!SteamUGC.GetItemInstallInfo(items[i], out sizeOnDisk, out folder, 1024, out timeStamp))
                {
                    // Items without install info have no folder and are left out of the list.
                    continue;
                }

                // Only the folder itself is searched. With several .XComMod files the first one
                // returned is used, and its file name becomes the mod ID.
                string modFile = Directory.GetFiles(folder, "*.XComMod", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (modFile == null)
                {
                    continue;
                }

                Mod mod = new Mod();
                // If the query missed this item (timeout or I/O failure), TryGetValue leaves the
                // default details. m_eResult is then 0, not k_EResultOK, so the mod is listed but
                // not ready, with a null name and description.
                details.TryGetValue(items[i].m_PublishedFileId, out mod.m_details);
                mod.m_modType = Mod.ModType.Subscribed;
                mod.m_bIsReady = mod.m_details.m_eResult == EResult.k_EResultOK;
                mod.m_Location = folder;
                mod.m_name = mod.m_details.m_rgchTitle;
                mod.m_description = mod.m_details.m_rgchDescription;
                mod.m_modID = Path.GetFileNameWithoutExtension(modFile);
                mod.m_requiresExpansion = ModHelpers.IsExpansionMod(modFile);
                mod.m_isContentOnlyMod = ModHelpers.IsContentOnlyMod(modFile);
                mods.Add(mod);
            }

            return mods;
        }

        private static Dictionary<ulong, SteamUGCDetails_t> QueryDetails(PublishedFileId_t[] items, uint count)
        {
            Dictionary<ulong, SteamUGCDetails_t> details = new Dictionary<ulong, SteamUGCDetails_t>();
            bool completed = false;
            CallResult<SteamUGCQueryCompleted_t> queryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create((result, ioFailure) =>
            {
                // On an I/O failure no results are read, but the handle is still released and
                // completed is still set, so the wait below ends early with an empty dictionary.
                for (uint i = 0; !ioFailure && i < result.m_unNumResultsReturned; i++)
                {
                    SteamUGCDetails_t itemDetails;
                    if (SteamUGC.GetQueryUGCResult(result.m_handle, i, out itemDetails))
                    {
                        details[itemDetails.m_nPublishedFileId.m_PublishedFileId] = itemDetails;
                    }
                }
                SteamUGC.ReleaseQueryUGCRequest(result.m_handle);
                completed = true;
            });

            UGCQueryHandle_t query = SteamUGC.CreateQueryUGCDetailsRequest(items, count);
            queryCompleted.Set(SteamUGC.SendQueryUGCRequest(query));

            // Steam answers through RunCallbacks; wait a few seconds at most.
            for (int wait = 0; !completed && wait < 500; wait++)
            {
                // completed is set by the callback inside this RunCallbacks, on this same thread.
                // 500 passes with 10 ms sleeps give about five seconds; after that, whatever
                // arrived, possibly nothing, is returned.
                SteamAPI.RunCallbacks();
                if (!completed)
                {
                    Thread.Sleep(10);
                }
            }
            return details;
        }
    }
}
