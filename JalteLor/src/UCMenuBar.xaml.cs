/*
 * A toolbar control whose write-only flags show or collapse groups of its buttons. It reports user
 * actions to the host through two callbacks the host assigns: PlayDemo for play and pause, and
 * StartProcessAction for the camera button. The demo control is a pair of images, only one visible
 * at a time. Clicking the visible image swaps it for the other and passes the new state to
 * PlayDemo.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalteLor
{
    /// <summary>
    /// UCmenuBar.xaml 的交互逻辑
    /// </summary>
    public partial class UCMenuBar : UserControl
    {
        public UCMenuBar()
        {
            this.InitializeComponent();
            // The handlers are crossed on purpose: clicking the play image calls OnPause, which
            // hides it and shows the pause image, and clicking the pause image calls OnPlay.
            this.demoPlayImg.MouseDown += OnPause;
            this.demoPauseImg.MouseDown += OnPlay;
            this.highCameraImg.Click += OnHighCameraStart;
        }
        
       
        /// <summary>
        /// Write-only; true shows the previous and next images together and false collapses both,
        /// so the two never differ.
        /// </summary>
        public bool UsingRedoUndo
        {
            set
            {
                if(value)
                {
                    this.prveiousImg.Visibility = Visibility.Visible;
                    this.nextImg.Visibility = Visibility.Visible;
                }
                else
                {
                    this.prveiousImg.Visibility = Visibility.Collapsed;
                    this.nextImg.Visibility = Visibility.Collapsed;
                }
            }
        }
        
        public bool UsingAreaSelect
        {
            set
            {
                if (value)
                {
                    this.selectImg.Visibility = Visibility.Visible;
                }
                else
                {
                    this.selectImg.Visibility = Visibility.Collapsed;
                }
            }
        }
        
        public bool UsingHighCamera
        {
            set
            {
                if (value)
                {
                    this.highCameraImg.Visibility = Visibility.Visible;
                }
                else
                {
                    this.highCameraImg.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Reads true while either demo image is visible. Setting true always starts from the play
        /// image but does not call PlayDemo, and setting false hides both images.
        /// </summary>
        public bool IsDemo
        {
            get
            {
                return Visibility.Visible == this.demoPlayImg.Visibility || Visibility.Visible == this.demoPauseImg.Visibility;
            }
            set
            {
                if (!value)
                {
                    this.demoPlayImg.Visibility = Visibility.Collapsed;
                    this.demoPauseImg.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.demoPlayImg.Visibility = Visibility.Visible;
                    this.demoPauseImg.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Both callbacks are optional; when they are null, clicks only change the images.
        /// </summary>
        Action<string> startProcessAction;
        public Action<string> StartProcessAction
        {
            get => startProcessAction;
            set => startProcessAction = value;
        }


        Action<bool> playDemo;
        public Action<bool> PlayDemo
        {
            get => playDemo;
            set => playDemo = value;
        }

        private void OnPause(object sender, MouseButtonEventArgs e)
        {
            this.OnPlayImpl(false);
        }

        private void OnPlay(object sender, MouseButtonEventArgs e)
        {
            this.OnPlayImpl(true);
        }

        private void OnHighCameraStart(object sender, RoutedEventArgs e)
        {
            // Sends APP_SIGN so the host can tell which program to start; nothing happens if no
            // action is assigned.
            StartProcessAction?.Invoke(HighCameraProxy.APP_SIGN);
        }

        /// <summary>
        /// For example, isPlay true leaves the play image visible, collapses the pause image and
        /// then calls PlayDemo(true); false does the reverse and calls PlayDemo(false).
        /// </summary>
        private void OnPlayImpl(bool isPlay)
        {
            demoPlayImg.Visibility = isPlay ? Visibility.Visible : Visibility.Collapsed;
            demoPauseImg.Visibility = isPlay ? Visibility.Collapsed : Visibility.Visible;
            if (PlayDemo != null)
            {
                PlayDemo(isPlay);
            }            
        }      
    }
}
