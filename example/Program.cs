// The start: does the platform's part for one job and runs the character recognition module on the
// image file named first, against the text named second.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using HalconDotNet;
using Kintai.VisionCore;
using ZenviNo;

/// <summary>
/// The job's earlier module: publishes the image, and one rectangle a character, a run of columns
/// holding dark pixels, cut tight in rows.
/// </summary>
class Source : ToolBase
{
    public string fileName;

    public override bool ExeModule()
    {
        Bitmap bitmap = new Bitmap(fileName);
        Func<int, int, bool> dark = (row, column) => bitmap.GetPixel(column, row).GetBrightness() < 0.5;
        IEnumerable<int> rows = Enumerable.Range(0, bitmap.Height);
        List<HRegion> regions = new List<HRegion>();
        for (int left = 0, right; left < bitmap.Width; left = right + 1)
        {
            for (right = left; right < bitmap.Width && rows.Any(row => dark(row, right)); right++) { }
            int[] ink = rows.Where(row => Enumerable.Range(left, right - left).Any(column => dark(row, column))).ToArray();
            if (ink.Length > 0)
                regions.Add(new HRegion(ink.First(), left, ink.Last(), right - 1));
        }
        AddOutPutParam("图像", DataType.HImage.ToString(), new HImage(fileName));
        AddOutPutParam("字符区域", "List", regions);
        return true;
    }
}

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        UI_Tool.M_instance.jobView.SelectedNode = UI_Tool.M_instance.jobView.Nodes.Add("流程1");
        UI_Tool.M_instance.Show();
        Cthread job = new Cthread("流程1");
        Source source = new Source { fileName = args[0] };
        source.ModuleParam.ModuleName = "图像源";
        job.L_toolList.Add(source);
        source.ExeModule();
        OCR ocr = new OCR();
        ocr.ModuleParam.ModuleName = "字符识别";
        job.L_toolList.Add(ocr);
        UI_OCR form = UI_OCR.Instance;
        form.Open(ocr);
        form.cRadioBox4.Checked = form.cRadioBox3.Checked = true;
        form.textBox1.Text = args[1];
        form.cNumericUpDown1.Value = args[1].Length;
        form.linkControls2.Text = "图像源.字符区域";
        ocr.ExeModule();
        Console.WriteLine(job.ResultsDic["字符识别"][0].str);
        Console.WriteLine(form.lbResult.Text);
    }
}
