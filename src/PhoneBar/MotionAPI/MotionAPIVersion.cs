namespace PhoneBar.MotionAPI
{
    /// <summary>
    /// The "phonebar" number that the server's api/version reports.
    /// </summary>
    public enum MotionAPIVersion
    {
        V1 = 1,
        V2 = 2
    }
}
