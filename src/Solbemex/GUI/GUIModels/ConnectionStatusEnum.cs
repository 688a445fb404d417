/*
 * Two connection states; Connected is first, so it is the default value.
 */
namespace Solbemex.GUI.GUIModels
{
    public enum ConnectionStatusEnum
    {
        Connected,
        NotConnected,
    }
}
