using Steamworks;

namespace ModLauncherLibrary
{
    /// <summary>
    /// One mod the launcher lists: a local one from the game's Mods folder or a subscribed Workshop
    /// item. m_modID is the .XComMod file name that the game's ActiveMods lines name.
    /// </summary>
    public class Mod
    {
        public enum ModType
        {
            Local,
            Subscribed
        }

        public SteamUGCDetails_t m_details;
        public ModType m_modType;
        public bool m_bIsReady;
        public string m_Location;
        public string m_name;
        public string m_description;
        public string m_modID;
        public bool m_requiresExpansion;
        public bool m_isContentOnlyMod;
    }
}
