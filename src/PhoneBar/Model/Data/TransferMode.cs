/*
 * Three transfer modes; None is first, so it is the default value.
 */
namespace PhoneBar.Model.Data
{
    public enum TransferMode
    {
        None,
        Blind,
        Attended
    }
}
