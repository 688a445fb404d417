/*
 * Call-control operations, each returning a bool; Call takes an account name or number.
 */
namespace Solbemex.ComponentsHelpers
{
    public interface ISipCallManager
    {
        bool Call(string accountNameOrNumber);
        bool Answer();
        bool Hangup();
        bool Hold();
        bool Conference();
        bool UserDialDigit();
    }
}
