/*
 * Nine device status values; UNKNOWN is first, so it is the default value.
 */
namespace Solbemex.Model
{
    public enum AsteriskStatusEnum
    {
        UNKNOWN,
        UNAVAILABLE,
        INVALID,
        NOT_INUSE,
        INUSE,
        BUSY,
        RINGING,
        RINGINUSE,
        ONHOLD,
    }
}
