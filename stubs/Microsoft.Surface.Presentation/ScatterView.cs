// Replaces Microsoft.Surface.Presentation.Controls.ScatterView (Surface SDK): an ItemsControl that lays its
// ScatterViewItems out on a Canvas, each placed by its Center.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Surface.Presentation.Controls
{
    public class ScatterView : ItemsControl
    {
        static ScatterView()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(ScatterView),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)))));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ScatterViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ScatterViewItem();
        }
    }
}
