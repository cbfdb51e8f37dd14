// Replaces Microsoft.Surface.Presentation.Controls.SurfaceButton (Surface SDK): a plain WPF Button.
using System.Windows.Controls;

namespace Microsoft.Surface.Presentation.Controls
{
    public class SurfaceButton : Button
    {
    }
}
