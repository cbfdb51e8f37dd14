/*
 * A ScrollViewer for a list of 72-pixel items that wraps around at both ends and snaps to whole
 * items. The constructor starts one item down. During a drag, it jumps to the other end when the
 * user pushes past the bottom or pulls down at the top. When the gesture ends, the offset rounds
 * to the nearest multiple of 72.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;


namespace JalteLor.CustomControl
{
    public class SelectScrollViewer:ScrollViewer
    {
        public const int SCROLLVIEWER_ITEM_HEIGHT = 72;
        public SelectScrollViewer()
        {
            this.ScrollToVerticalOffset(SCROLLVIEWER_ITEM_HEIGHT);
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            double deltaTranslation = this.VerticalOffset - e.DeltaManipulation.Translation.Y;
            // deltaTranslation is the offset this drag step would reach; a negative Y moves the
            // offset downward, so within half an item (36) of the bottom the view wraps to the
            // top.
            if (deltaTranslation >= this.ScrollableHeight - (SCROLLVIEWER_ITEM_HEIGHT / 2) && e.DeltaManipulation.Translation.Y < 0)
            {
                this.ScrollToVerticalOffset(0);
            }
            else if (this.VerticalOffset == 0 && e.DeltaManipulation.Translation.Y > 0)
            {
                this.ScrollToVerticalOffset(this.ScrollableHeight);
            }
            base.OnManipulationDelta(e);
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            base.OnManipulationCompleted(e);            
            double tempScroll = this.VerticalOffset;
            var moveLength = tempScroll % SCROLLVIEWER_ITEM_HEIGHT;
            // Example: offset 100 leaves 28, not over 36, so it snaps back to 72; offset 110
            // leaves 38 and snaps forward to 144.
            tempScroll = moveLength > (SCROLLVIEWER_ITEM_HEIGHT / 2) ? tempScroll - moveLength + SCROLLVIEWER_ITEM_HEIGHT : tempScroll - moveLength;
            this.ScrollToVerticalOffset(tempScroll);
           
        }
    }
}
