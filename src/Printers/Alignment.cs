namespace Common.Printers
{
    /// <summary>
    /// Horizontal alignment of each line in PrintersCommon.PrintAt.
    /// </summary>
    public enum Alignment
    {
        Left,
        Center,
        Right
    }
}
