// Replaces Microsoft.Surface.Presentation.Controls.SurfaceScrollViewer (Surface SDK): a WPF ScrollViewer
// that pans with touch.
using System.Windows.Controls;

namespace Microsoft.Surface.Presentation.Controls
{
    public class SurfaceScrollViewer : ScrollViewer
    {
        public SurfaceScrollViewer()
        {
            PanningMode = PanningMode.Both;
        }
    }
}
