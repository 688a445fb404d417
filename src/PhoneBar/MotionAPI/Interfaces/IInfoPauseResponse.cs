/*
 * A pause option returned by the API, given as an id and a name.
 */
namespace PhoneBar.MotionAPI.Interfaces
{
    public interface IInfoPauseResponse
    {
        int Id { get; set; }
        string Name { get; set; }
    }
}
