namespace JalteLor.CustomEnum
{
    /// <summary>
    /// What the pen does on the board, kept by MainWindow and ControlDesktopNotes to restore the
    /// mode after a temporary switch.
    /// </summary>
    public enum CurrentInkMode
    {
        PAINT,
        ERASER,
        SELECT
    }
}
