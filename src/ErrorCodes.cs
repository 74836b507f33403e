/// <summary>
/// Codes that ErrorDialogBoxModel.ShowDialog shows; 3 is the purchaser error.
/// </summary>
public static class ErrorCodes
{
    public const int PurchaseFailed = 3;
}
