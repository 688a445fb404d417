/*
 * Response wrapper in two layers: the base holds an error flag and message, and the generic form
 * adds a typed Data.
 */
namespace PhoneBar.MotionAPI.Interfaces
{
    public interface IWebApiResponse
    {
        bool Error { get; set; }
        string Message { get; set; }
    }
    public interface IWebApiResponse<T> : IWebApiResponse
    {
        T Data { get; set; }
    }
}
