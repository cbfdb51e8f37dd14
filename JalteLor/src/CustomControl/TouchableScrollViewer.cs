using System.Windows.Controls;

namespace JalteLor
{
    /// <summary>
    /// The page-thumbnail scroller of leftView: a ScrollViewer that also scrolls by dragging a
    /// finger over it.
    /// </summary>
    public class TouchableScrollViewer : ScrollViewer
    {
        public TouchableScrollViewer()
        {
            this.PanningMode = PanningMode.VerticalOnly;
        }
    }
}
