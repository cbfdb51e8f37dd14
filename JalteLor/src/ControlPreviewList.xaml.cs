/*
 * Shows a vertical strip of page previews and turns their button clicks into Remove, Add and
 * ChangeInkCanvas events for the owner to act on. AddView places each ViewInkCanvas on leftCanvas,
 * and the PathGrid stored in its Tag is read back by the handlers. The close and focus handlers
 * also reach into the MainWindow singleton.
 */
using ZalvaLor;
using Common;
using Microsoft.Surface.Presentation.Controls;
using System;

using System.Windows;
using System.Windows.Controls;


namespace JalteLor
{
    public partial class ControlPreviewList : UserControl
    {
        public delegate void RemoveHandler(PathGrid inkCanvas, bool isClearAll);

        public delegate void AddHandler(GlobalConst.AddInkCanvasEnum num, bool isOpenHmf);

        public delegate void ChangeInkCanvasHandler(PathGrid inkCanvas, bool isOpenHmf);

        public event RemoveHandler Remove;

        public event AddHandler Add;

        public event ChangeInkCanvasHandler ChangeInkCanvas;

        public ControlPreviewList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Previews are stacked 171 units apart and numbered from 1. With two already present, the
        /// new one is labelled 3 and placed at top 342, and the canvas grows to 513.
        /// </summary>
        public ViewInkCanvas AddView(PathGrid inkCanvas)
        {
            ViewInkCanvas preview = new ViewInkCanvas();
            preview.topAddBtn.Click += TopAddBtn_Click;
            preview.bottomAddBtn.Click += BottomAddBtn_Click;
            preview.focusBtn.Tag = preview;
            // The preview and its close button hold the PathGrid, while the focus button holds the
            // preview, so each handler can recover what it needs from the sender.
            preview.Tag = inkCanvas;
            preview.focusBtn.Click += FocusBtn_Click;
            preview.clostBtn.Click += CloseBtn_Click;
            preview.clostBtn.Tag = inkCanvas;
            preview.numLabel.Content = leftCanvas.Children.Count + 1;
            preview.SetInkPic("");
            Point p = new Point(0, 171 * (leftCanvas.Children.Count));
            preview.SetValue(Canvas.LeftProperty, p.X);
            preview.SetValue(Canvas.TopProperty, p.Y);
            leftCanvas.Children.Add(preview);
            leftCanvas.Height = 171 * (leftCanvas.Children.Count);
            return preview;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            PathGrid inkCanvas = (sender as SurfaceButton).Tag as PathGrid;
            Remove(inkCanvas, false);
            // Checked after the Remove handler has run; when one preview is left, the whole list
            // view is collapsed.
            if (leftCanvas.Children.Count == 1)
            {
                MainWindow.GetInstance().PreviewList_View.Visibility = Visibility.Collapsed;
            }
        }

        private void FocusBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hides the add buttons on every preview so only the focused one shows them.
            foreach (ViewInkCanvas item in leftCanvas.Children)
            {
                item.HiddenAdd();
            }
            ViewInkCanvas preview = (sender as SurfaceButton).Tag as ViewInkCanvas;
            preview.ShowAdd();

            // With no subscriber, both the saves and the switch are skipped.
            if (ChangeInkCanvas != null)
            {
                // The page left is stored as a picture and as hmf first, as the page buttons do.
                MainWindow.GetInstance().SaveCurrInkAsPic(MainWindow.GetInstance().inkNames[MainWindow.GetInstance().currentGridNum - 1], null);
                MainWindow.GetInstance().SaveCurrInkAsHmf();
                ChangeInkCanvas(preview.Tag as PathGrid, false);
            }
        }

        private void BottomAddBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Add != null)
            {
                // Both add buttons raise Add with isOpenHmf false and differ only in Top or
                // Bottom.
                Add(GlobalConst.AddInkCanvasEnum.Bottom, false);
            }
        }

        private void TopAddBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Add != null)
            {
                Add(GlobalConst.AddInkCanvasEnum.Top, false);
            }
        }
    }
}
