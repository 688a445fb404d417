/*
 * Two pause states; InPause is first, so it is the default value.
 */
namespace Solbemex.GUI.GUIModels
{
    public enum PauseStatusEnum
    {
        InPause,
        Available,
    }
}
