using System.Windows.Forms;

namespace PrintEngine.Controls
{
    /// <summary>
    /// Window that shows a document in its preview control; the host sets the document and the
    /// view settings on printPreviewControl1.
    /// </summary>
    public partial class PrintPreview : Form
    {
        public PrintPreview()
        {
            InitializeComponent();
        }
    }
}
