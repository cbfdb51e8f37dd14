// Replaces Telerik.Windows.Controls.ColorEditor.ActiveSectionTypes and ColorChangeEventArgs
// (Telerik UI for WPF, assembly Telerik.Windows.Controls.Input).
using System;
using System.Windows.Media;

namespace Telerik.Windows.Controls.ColorEditor
{
    /// <summary>The parts of a RadColorEditor that are shown.</summary>
    [Flags]
    public enum ActiveSectionTypes
    {
        None = 0,
        ColorModesPanel = 1,
        HexadecimalInput = 2,
        All = ColorModesPanel | HexadecimalInput
    }

    public class ColorChangeEventArgs : EventArgs
    {
        public ColorChangeEventArgs(Color color)
        {
            Color = color;
        }

        /// <summary>The newly selected colour.</summary>
        public Color Color { get; private set; }
    }
}
