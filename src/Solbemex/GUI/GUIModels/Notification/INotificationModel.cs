/*
 * A notification's settings: title, width and height, auto-close timeout in milliseconds, and dock
 * positions on both axes.
 */
namespace Solbemex.GUI.GUIModels.Notification
{
    public interface INotificationModel
    {
        string Title { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        int AutoCloseTimeoutMs { get; set; }
        VerticalDockEnum VerticalDock { get; set; }
        HorizontalDockEnum HorizontalDock { get; set; }
    }
}
