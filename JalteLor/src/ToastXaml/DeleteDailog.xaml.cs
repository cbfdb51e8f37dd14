/*
 * Shows a delete confirmation whose behaviour depends on the constructor used. The parameterless
 * constructor wires the confirm button's MouseDown to DeleteAction, which the caller supplies. The
 * other constructor stores a PathGrid and a clear-all flag and passes them on through the
 * deleteClick event. Cancel closes the window; confirm does not close it, so subscribers decide
 * when it goes away.
 */
using ZalvaLor;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalteLor.ToastXaml
{
    /// <summary>
    /// Interaction logic for DeleteDailog.xaml
    /// </summary>
    public partial class DeleteDailog : Window
    {
        public DeleteDailog()
        {
            InitializeComponent();
            sure.MouseDown += this.sure_ClickAction;
        }
        public DeleteDailog(PathGrid inkCanvas, bool isClearAll)
        {
            InitializeComponent();
            this.inkCanvas = inkCanvas;
            this.isClearAll = isClearAll;
            sure.MouseDown += this.sure_Click;
        }

        public delegate void DELETECLICK(PathGrid inkCanvas, bool isClearAll);
        public event DELETECLICK deleteClick;

        private PathGrid inkCanvas;
        private bool isClearAll;
        private Action _deleteAction;

        public Action DeleteAction { get => _deleteAction; set => _deleteAction = value; }

        private void cancle_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 页面删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sure_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Passes on the values captured by the constructor; with no subscribers, clicking
            // confirm does nothing.
            deleteClick?.Invoke(this.inkCanvas, isClearAll);
        }

        /// <summary>
        /// 授权会话删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sure_ClickAction(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Called without a null check, so DeleteAction must be assigned before the user
            // confirms.
            DeleteAction();
        }
    }
}
