/*
 * User states numbered in order, US_NUll 0 through US_OFFLINE 6.
 */
namespace Hall.Hotfix.Game
{
    public enum UserStatus
    {
        US_NUll = 0,
        US_FREE,
        US_SIT,
        US_READY,
        US_LOOKON,
        US_PLAY,
        US_OFFLINE,
    }
}
