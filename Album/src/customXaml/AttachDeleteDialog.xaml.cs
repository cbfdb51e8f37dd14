/*
 * Asks the user to confirm deleting an attachment. The title shows the file name of the image, or
 * of the file when no image is given, and confirming passes both back through deleteClick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace Album.customXaml
{
    /// <summary>
    /// Interaction logic for AttachDeleteDialog.xaml
    /// </summary>
    public partial class AttachDeleteDialog
    {
        private ImgAttach img;
        private Attachment file;
        public event DELETECLICK deleteClick;
        public AttachDeleteDialog(ImgAttach img, Attachment file)
        {
            InitializeComponent();
            this.img = img;
            this.file = file;
            if(img != null)
            {
                this.title.Text += System.IO.Path.GetFileName(img.getFilePath());
            }else if(file != null){
                this.title.Text += System.IO.Path.GetFileName(file.getFilePath());
            }
            
        }
        private void cancle_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            
        }
        private void sure_Click(object sender, MouseButtonEventArgs e)
        {
           // The dialog stays open after this. A handler must be attached first, since raising an
           // event with none throws NullReferenceException.
           this.deleteClick(img, file);
        }
        public delegate void DELETECLICK(ImgAttach img, Attachment file);    
    }
}
