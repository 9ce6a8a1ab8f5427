/*
 * Platform identifiers run from UNKNOWN (0) to ALL (9), alongside three view states numbered from
 * 0 and a parameterless void delegate.
 */
namespace galrerel
{
    public enum Platform
    {
        UNKNOWN = 0,
        ANDROID,
        IOS,
        WINDOWS_PHONE_8,
        WINDOWS_RT,
        LINUX,
        PS4,
        XBOX_ONE,
        EDITOR,
        ALL
    }

    public enum ViewState
    {
        VIEWSTATE_FULLSCREEN = 0,
        VIEWSTATE_FILLED,
        VIEWSTATE_SNAPPED
    }

    public delegate void initializerFunc();
}
