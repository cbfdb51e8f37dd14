/*
 * A menu bar whose two images act as one demo play/pause toggle. The play image is shown while
 * playing, and clicking it switches to the pause image. OnPlayImpl swaps which image is visible
 * and then passes the new state to the optional callback set by SetDemoPlayAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Microsoft.VisualBasic;

namespace JalteLor
{
    /// <summary>
    /// Interaction logic for UCMenuBar.xaml
    /// </summary>
    public partial class UCMenuBar : UserControl
    {
        /// <summary>
        /// The callback gets true when play resumes and false on pause; it stays null until
        /// SetDemoPlayAction is called.
        /// </summary>
        private Action<bool> onDemoPlay = null;
        public UCMenuBar()
        {
            InitializeComponent();
            demoPlayImg.MouseDown += OnPause;
            demoPauseImg.MouseDown += OnPlay;
        }
        public bool IsDemo
        {
            // The demo counts as on while either image is visible. Setting it true starts in the
            // playing state, and setting it false hides both images.
            get { return demoPlayImg.Visibility == System.Windows.Visibility.Visible || System.Windows.Visibility.Visible == demoPauseImg.Visibility; }
            set
            {
                if (value == false)
                {
                    demoPlayImg.Visibility = System.Windows.Visibility.Collapsed;
                    demoPauseImg.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    demoPlayImg.Visibility = System.Windows.Visibility.Visible;
                    demoPauseImg.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        public void SetDemoPlayAction(Action<bool> action)
        {
            onDemoPlay = action;
        }
        private void OnPause(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OnPlayImpl(false);
        }
        private void OnPlay(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OnPlayImpl(true);
        }
        private void OnPlayImpl(bool isPlay)
        {
            demoPlayImg.Visibility = isPlay ? Visibility.Visible : Visibility.Collapsed;
            demoPauseImg.Visibility = isPlay ? Visibility.Collapsed : Visibility.Visible;
            // With no callback set, only the images change.
            if (onDemoPlay != null)
            {
                onDemoPlay(isPlay);
            }
        }
    }
}
