namespace ZalvaLor.CustomStrokes
{
    /// <summary>
    /// The pen the board draws with. BASE and HARD are the names the mode switch uses for the
    /// soft and the hard pen; DiffusionStroke and HyalineBrush the names the colour panel uses
    /// for the hard pen and the highlighter.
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
        CalligraphyBrush,
        BASE = Soft,
        HARD = Hard,
        DiffusionStroke = Hard,
        HyalineBrush = Highlighter
    }
}
