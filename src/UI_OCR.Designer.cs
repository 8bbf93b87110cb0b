using System.Windows.Forms;
using Kintai.VisionCore;

namespace ZenviNo
{
    partial class UI_OCR
    {
        private void InitializeComponent()
        {
            this.linkControls1 = new LinkControls();
            this.linkControls2 = new LinkControls();
            this.cRadioBox4 = new CheckBox();
            this.cRadioBox3 = new CheckBox();
            this.cNumericUpDown1 = new NumericUpDown();
            this.textBox1 = new TextBox();
            this.lbResult = new Label();
            this.hWindow_Final1 = new ViewWindow.Model.HWindow_Final();
            this.linkControls1.DataType = DataType.HImage;
            this.linkControls1.SetBounds(10, 10, 200, 20);
            this.linkControls1.TextChanged += this.Edited;
            this.linkControls2.SetBounds(10, 40, 200, 20);
            this.linkControls2.TextChanged += this.Edited;
            this.cRadioBox4.Text = "字符数量";
            this.cRadioBox4.SetBounds(10, 70, 100, 20);
            this.cRadioBox4.CheckedChanged += this.Edited;
            this.cNumericUpDown1.Maximum = 1000;
            this.cNumericUpDown1.SetBounds(110, 70, 100, 20);
            this.cNumericUpDown1.ValueChanged += this.Edited;
            this.cRadioBox3.Text = "字符";
            this.cRadioBox3.SetBounds(10, 100, 100, 20);
            this.cRadioBox3.CheckedChanged += this.Edited;
            this.textBox1.SetBounds(110, 100, 100, 20);
            this.textBox1.TextChanged += this.Edited;
            this.lbResult.SetBounds(10, 130, 200, 20);
            this.hWindow_Final1.SizeMode = PictureBoxSizeMode.Zoom;
            this.hWindow_Final1.SetBounds(220, 10, 400, 300);
            this.ClientSize = new System.Drawing.Size(630, 320);
            this.Controls.AddRange(new Control[] { this.linkControls1, this.linkControls2, this.cRadioBox4, this.cNumericUpDown1, this.cRadioBox3, this.textBox1, this.lbResult, this.hWindow_Final1 });
            this.Text = "字符识别";
        }

        public LinkControls linkControls1;
        public LinkControls linkControls2;
        public CheckBox cRadioBox4;
        public CheckBox cRadioBox3;
        public NumericUpDown cNumericUpDown1;
        public TextBox textBox1;
        public Label lbResult;
        public ViewWindow.Model.HWindow_Final hWindow_Final1;
    }
}
