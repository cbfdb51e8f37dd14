namespace Common
{
    /// <summary>Order of a slideshow: the list in turn, or at random.</summary>
    public enum LoopMode
    {
        ListMode, ShuffleMode
    }
}
