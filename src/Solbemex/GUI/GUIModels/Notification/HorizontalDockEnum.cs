/*
 * Horizontal dock positions for notifications; Left is the default value.
 */
namespace Solbemex.GUI.GUIModels.Notification
{
    public enum HorizontalDockEnum
    {
        Left,
        Middle,
        Right,
    }
}
