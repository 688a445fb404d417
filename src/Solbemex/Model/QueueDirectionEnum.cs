/*
 * Values start at 1, so an unset field holds 0, which names no member.
 */
namespace Solbemex.Model
{
    public enum QueueDirectionEnum
    {
        INBOUND = 1,
        OUTBOUND = 2
    }
}
