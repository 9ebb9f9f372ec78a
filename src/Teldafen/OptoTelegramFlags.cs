namespace Common.Teldafen
{
    /// <summary>
    /// State of an OptoTelegramRaw after parsing, or as set by the reader.
    /// </summary>
    public enum OptoTelegramFlags
    {
        OK,
        InvalidTelegram,
        SyncError,
        OK_TestStart,
        OK_TestEnd
    }
}
