// Stand-in for Steamworks.NET's SteamUGC (see SteamAPI.cs). The Workshop is a folder, named by the
// setting STEAM_STANDIN_WORKSHOP, whose subfolders named by a numeric published id are the
// subscribed, installed items; an item's title and description are the Title= and Description=
// lines of the .XComMod file in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamUGC
    {
        private static readonly Dictionary<ulong, PublishedFileId_t[]> s_queries = new Dictionary<ulong, PublishedFileId_t[]>();
        private static ulong s_lastHandle;

        private static string ItemFolder(PublishedFileId_t item)
        {
            return Path.Combine(SteamAPI.Setting("STEAM_STANDIN_WORKSHOP") ?? string.Empty, item.m_PublishedFileId.ToString());
        }

        private static List<PublishedFileId_t> SubscribedItems()
        {
            List<PublishedFileId_t> items = new List<PublishedFileId_t>();
            string workshop = SteamAPI.Setting("STEAM_STANDIN_WORKSHOP");
            if (!string.IsNullOrEmpty(workshop) && Directory.Exists(workshop))
            {
                foreach (string folder in Directory.GetDirectories(workshop))
                {
                    ulong id;
                    if (ulong.TryParse(Path.GetFileName(folder), out id))
                    {
                        items.Add(new PublishedFileId_t(id));
                    }
                }
            }
            return items;
        }

        public static uint GetNumSubscribedItems()
        {
            SteamAPI.CheckInitialized();
            // Counts only numeric folders on disk. Steam's count also includes subscriptions not
            // downloaded yet, for which GetItemInstallInfo then returns false.
            return (uint)SubscribedItems().Count;
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            SteamAPI.CheckInitialized();
            List<PublishedFileId_t> items = SubscribedItems();
            int count = (int)Math.Min(cMaxEntries, (uint)items.Count);
            items.CopyTo(0, pvecPublishedFileID, 0, count);
            return (uint)count;
        }

        /// <summary>
        /// cchFolderSize is ignored here, so the whole path comes back; Steamworks.NET cuts the
        /// folder string to that many characters.
        /// </summary>
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            SteamAPI.CheckInitialized();
            DirectoryInfo folder = new DirectoryInfo(ItemFolder(nPublishedFileID));
            punSizeOnDisk = 0;
            punTimeStamp = 0;
            pchFolder = null;
            if (!folder.Exists)
            {
                return false;
            }

            foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
            {
                punSizeOnDisk += (ulong)file.Length;
            }
            punTimeStamp = (uint)(folder.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            pchFolder = folder.FullName;
            return true;
        }

        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            SteamAPI.CheckInitialized();
            UGCQueryHandle_t handle = new UGCQueryHandle_t(++s_lastHandle);
            s_queries[handle.m_UGCQueryHandle] = pvecPublishedFileID.Take((int)unNumPublishedFileIDs).ToArray();
            return handle;
        }

        /// <summary>
        /// The query completes at once; its result reaches the CallResult at the next RunCallbacks.
        /// </summary>
        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            SteamAPI.CheckInitialized();
            SteamAPICall_t call = new SteamAPICall_t(++s_lastHandle);
            PublishedFileId_t[] items;
            bool known = s_queries.TryGetValue(handle.m_UGCQueryHandle, out items);

            SteamUGCQueryCompleted_t result = new SteamUGCQueryCompleted_t();
            result.m_handle = handle;
            result.m_eResult = known ? EResult.k_EResultOK : EResult.k_EResultFileNotFound;
            result.m_unNumResultsReturned = known ? (uint)items.Length : 0;
            SteamAPI.Complete(call, result);
            return call;
        }

        /// <summary>
        /// An item whose folder is gone comes back with k_EResultFileNotFound.
        /// </summary>
        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            SteamAPI.CheckInitialized();
            pDetails = new SteamUGCDetails_t();
            PublishedFileId_t[] items;
            if (!s_queries.TryGetValue(handle.m_UGCQueryHandle, out items) || index >= items.Length)
            {
                return false;
            }

            pDetails.m_nPublishedFileId = items[index];
            pDetails.m_eResult = EResult.k_EResultFileNotFound;
            string folder = ItemFolder(items[index]);
            if (Directory.Exists(folder))
            {
                pDetails.m_eResult = EResult.k_EResultOK;
                string modFile = Directory.GetFiles(folder, "*.XComMod").FirstOrDefault();
                foreach (string line in modFile == null ? new string[0] : File.ReadAllLines(modFile))
                {
                    pDetails.m_rgchTitle = Value(line, "Title=") ?? pDetails.m_rgchTitle;
                    pDetails.m_rgchDescription = Value(line, "Description=") ?? pDetails.m_rgchDescription;
                }
            }
            return true;
        }

        private static string Value(string line, string key)
        {
            return line.StartsWith(key, StringComparison.OrdinalIgnoreCase) ? line.Substring(key.Length).Trim() : null;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
        {
            SteamAPI.CheckInitialized();
            return s_queries.Remove(handle.m_UGCQueryHandle);
        }
    }
}
