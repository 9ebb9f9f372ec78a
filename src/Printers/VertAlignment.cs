namespace Common.Printers
{
    /// <summary>
    /// Vertical alignment of the text block in PrintersCommon.PrintAt.
    /// </summary>
    public enum VertAlignment
    {
        Top,
        Middle,
        Bottom
    }
}
