// Stand-in for UniPasteBoard (the device clipboard): there is no clipboard here and nothing reads it back,
// so the text set is dropped.
public static class UniPasteBoard
{
    public static void SetClipBoardString(string text)
    {
    }
}
