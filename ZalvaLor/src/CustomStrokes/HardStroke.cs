using System.Windows.Ink;
using System.Windows.Input;

namespace ZalvaLor.CustomStorke
{
    /// <summary>
    /// A stroke of the hard pen: a centre line of one even width, no pressure and no pen tip, so
    /// the page draws it as a plain line (MyStroke without touch sizes).
    /// </summary>
    public class HardStroke : MyStroke
    {
        public HardStroke(StylusPointCollection points, DrawingAttributes attributes) : base(points)
        {
            DrawingAttributes = attributes.Clone();
            DrawingAttributes.IgnorePressure = true;
            DrawingAttributes.Height = DrawingAttributes.Width;
            isSoftWriteMode = false;
        }
    }

    /// <summary>
    /// A stroke of the highlighter: a broad see-through band with square ends that lets what is
    /// under it show.
    /// </summary>
    public class HighlighterStroke : MyStroke
    {
        public HighlighterStroke(StylusPointCollection points, DrawingAttributes attributes) : base(points)
        {
            DrawingAttributes = attributes.Clone();
            DrawingAttributes.IgnorePressure = true;
            DrawingAttributes.IsHighlighter = true;
            DrawingAttributes.StylusTip = StylusTip.Rectangle;
            DrawingAttributes.Height = DrawingAttributes.Width;
            isSoftWriteMode = false;
        }
    }
}
