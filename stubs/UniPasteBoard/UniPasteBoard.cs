// Stand-in for UniPasteBoard (the device clipboard): the clipboard text is kept in the process.
public static class UniPasteBoard
{
    private static string _text = string.Empty;

    public static void SetClipBoardString(string text) => _text = text ?? string.Empty;

    public static string GetClipBoardString() => _text;
}
