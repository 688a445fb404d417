/*
 * Vertical dock positions for notifications; Top is the default value.
 */
namespace Solbemex.GUI.GUIModels.Notification
{
    public enum VerticalDockEnum
    {
        Top,
        Middle,
        Bottom,
    }
}
