using System.Windows.Forms;

namespace Labor_programmer
{
    /// <summary>
    /// Shows a report (the Ports menu) in a window with the given caption; the text cannot be
    /// changed.
    /// </summary>
    public partial class InfoForm : Form
    {
        public InfoForm(string title, string text)
        {
            InitializeComponent();

            this.Text = title;
            textBox1.Text = text;
            textBox1.Select(0, 0);
        }
    }
}
