/*
 * Two API versions; MotionV1 is the default value.
 */
namespace PhoneBar.MotionAPI
{
    public enum MotionVersionEnum
    {
        MotionV1,
        MotionV2
    }
}
