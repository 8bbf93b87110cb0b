using System;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// The character recognition module's form: its checks, count, expected text, links and image.
    /// </summary>
    public partial class UI_OCR : Form
    {
        public static UI_OCR Instance = new UI_OCR();
        private OCR module;

        public UI_OCR()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the form for a module: its settings and links show, and its image is fetched.
        /// </summary>
        public void Open(OCR ocr)
        {
            module = null;
            ocr.LoadFrom();
            linkControls1.Text = ocr.Linkstring1;
            linkControls2.Text = ocr.Linkstring0;
            module = ocr;
            Show();
            ocr.Getimage();
        }

        /// <summary>
        /// Writes each edit of the form back to the module.
        /// </summary>
        private void Edited(object sender, EventArgs e)
        {
            if (module == null)
                return;
            module.bNumCheck = cRadioBox4.Checked;
            module.bOCRCheck = cRadioBox3.Checked;
            module.Num = (int)cNumericUpDown1.Value;
            module.checkOcr = textBox1.Text;
            module.Linkstring1 = linkControls1.Text;
            module.Linkstring0 = linkControls2.Text;
        }
    }
}
