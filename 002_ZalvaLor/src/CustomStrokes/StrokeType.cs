namespace ZalvaLor.CustomStrokes
{
    /// <summary>
    /// The pen the board draws with. BASE and HARD are the names the mode switch uses for the
    /// soft and the hard pen.
    /// </summary>
    public enum StrokeType
    {
        Soft,
        Hard,
        Highlighter,
        EmphasisHard,
        Texture,
        CustomPolyLine,
        CustomImg,
        HyalineBrush,
        DiffusionStroke,
        CalligraphyBrush,
        BASE = Soft,
        HARD = Hard
    }
}
