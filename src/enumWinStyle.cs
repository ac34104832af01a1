/*
 * Window style choice held by WinSetting.
 */
public enum enumWinStyle
{
    WinTop,
    WinAlpha,
    WinTopAlpha
}
