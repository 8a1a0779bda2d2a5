/*
 * Declares two mode values, BaseGame (0) and Expansion1 (1).
 */
namespace ModLauncherWPF
{
    public enum XCOM2Mode
    {
        BaseGame,
        Expansion1
    }
}
