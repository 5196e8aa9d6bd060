namespace MileRex.Model.Shared.MessageBox
{
    public enum MessageBoxButton
    {
        OK,
        Cancel,
        Yes,
        No
    }
}
