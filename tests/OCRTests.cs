/*
 * Each test builds one job that the platform itself would assemble: job 流程1 is selected in the
 * tool tree, and a source module named 图像源 publishes an image and a region list. The test then
 * adds a fresh OCR module, changes its settings directly or through the shared form, runs
 * ExeModule, and checks the job's result list, the module's outputs and the form's label. The job,
 * the source, the form instance and the tool tree are static and shared, so every test first calls
 * Publish to reset them. Tests must also run one after another.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using HalconDotNet;
using Kintai.VisionCore;
using kintaidotnet.opencvHelper;
using Xunit;
using ZenviNo;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The module's jobs as the platform joins it: a job selected in the tool tree, an earlier module
/// that publishes the image and the region list, and the module made with new OCR().
/// </summary>
public class OCRTests
{
    /// <summary>
    /// Its ExeModule does nothing, because Publish writes this module's outputs directly with
    /// AddOutPutParam.
    /// </summary>
    private class Source : ToolBase
    {
        public override bool ExeModule() => true;
    }

    /// <summary>
    /// The name must match the tree node selected in the static constructor. GetJoeName finds the
    /// job by comparing it with SelectedNode.Text.
    /// </summary>
    private static readonly Cthread job = new Cthread("流程1");
    private static readonly Source source = new Source();

    static OCRTests()
    {
        UI_Tool.M_instance.jobView.SelectedNode = UI_Tool.M_instance.jobView.Nodes.Add("流程1");
        // A link is "module name.output name", and GeOutPutParamByName finds the module by this
        // name. So "图像源.字符区域" resolves to this source.
        source.ModuleParam.ModuleName = "图像源";
        job.L_toolList.Add(source);
    }

    /// <summary>
    /// Publishes the lines drawn in the classifier's glyphs, 4 pixels a cell ('*' a solid patch),
    /// with the character rectangles in reverse order, and adds a new module linked to them.
    /// </summary>
    private static OCR Publish(params string[] lines)
    {
        // Each classifier line is keyed by its first character, its class. Split element 0 is the
        // class, so glyph row r is element r + 1. A repeated first character would make
        // ToDictionary throw.
        Dictionary<char, string[]> glyphs = File.ReadAllLines(Path.Combine(Configuration.Systempath, "Config/ocr/Industrial_0-9A-Z_Rej.omc"))
            .ToDictionary(line => line[0], line => line.Split(' '));
        Bitmap bitmap = new Bitmap(200, 100);
        List<HRegion> regions = new List<HRegion>();
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.White);
            for (int line = 0; line < lines.Length; line++)
                for (int i = 0; i < lines[line].Length; i++)
                {
                    int top = 10 + 40 * line, left = 10 + 30 * i;
                    for (int row = 0; row < 7; row++)
                        for (int column = 0; column < 5; column++)
                            if (lines[line][i] == '*' || glyphs[lines[line][i]][row + 1][column] == '#')
                                graphics.FillRectangle(Brushes.Black, left + 4 * column, top + 4 * row, 4, 4);
                    // Each rectangle pads the ink by 2 px on every side. Inserting at 0 reverses
                    // the order, so for "AB","7" the list is 7, B, A, and the reading-order checks
                    // show that the module sorts them.
                    regions.Insert(0, new HRegion(top - 2, left - 2, top + 30, left + 22));
                }
        }
        string path = Path.GetTempFileName() + ".png";
        bitmap.Save(path);
        source.AddOutPutParam("图像", DataType.HImage.ToString(), new HImage(path));
        source.AddOutPutParam("字符区域", "List", regions);
        // Dropping earlier OCR modules matters because GeOutPutParamByName uses the first module
        // of a name. Clearing results lets Summary's Assert.Single see only this run.
        job.L_toolList.RemoveAll(tool => tool is OCR);
        job.ResultsDic.Clear();
        // Only the region link is set. The image link is left for the module to fill, and the
        // first test expects "图像源.图像", the first image output GetoneImage finds.
        OCR ocr = new OCR { Linkstring0 = "图像源.字符区域" };
        ocr.ModuleParam.ModuleName = "字符识别";
        job.L_toolList.Add(ocr);
        return ocr;
    }

    /// <summary>
    /// GeOutPutParamByName ignores the DataType argument and returns null for an output that is not
    /// there.
    /// </summary>
    private static object Output(string name) => job.GeOutPutParamByName("字符识别." + name, DataType.String);

    private static string Summary() => Assert.Single(job.ResultsDic["字符识别"]).str;

    [Fact]
    public void NewModuleLinksTheJobsImageAndDrawsTheDefaultRectangle()
    {
        OCR ocr = Publish("A");
        Assert.Equal("图像源.图像", ocr.Linkstring1);
        Assert.Equal(ocr.Linkstring1, UI_OCR.Instance.linkControls1.Text);
        Assert.NotNull(ocr.inputImage);
        ViewWindow.Model.ROI rectangle = Assert.Single(ocr.L_regions);
        // A new module comes with one default rectangle from (50,50) to (400,400).
        Assert.Equal((50.0, 50.0, 400.0, 400.0), (rectangle.row1, rectangle.col1, rectangle.row2, rectangle.col2));
    }

    [Fact]
    public void FormShowsTheStoredSettingsAndWritesEachEditBack()
    {
        OCR ocr = Publish("A");
        ocr.bNumCheck = true;
        ocr.Num = 3;
        ocr.checkOcr = "AB7";
        UI_OCR form = UI_OCR.Instance;
        form.Open(ocr);
        Assert.Equal((true, false, 3m, "AB7", "图像源.字符区域"),
            (form.cRadioBox4.Checked, form.cRadioBox3.Checked, form.cNumericUpDown1.Value, form.textBox1.Text, form.linkControls2.Text));
        form.cRadioBox4.Checked = false;
        form.cRadioBox3.Checked = true;
        form.cNumericUpDown1.Value = 5;
        form.textBox1.Text = "X1";
        form.linkControls1.Text = "a.b";
        form.linkControls2.Text = "c.d";
        Assert.Equal((false, true, 5, "X1", "a.b", "c.d"), (ocr.bNumCheck, ocr.bOCRCheck, ocr.Num, ocr.checkOcr, ocr.Linkstring1, ocr.Linkstring0));
    }

    [Fact]
    public void FetchShowsTheImageOnlyForTheSelectedJobAndReportsAFailedLink()
    {
        OCR ocr = Publish("A", "B");
        // The image is cleared and an empty job 流程2 is selected. The null check afterwards then
        // shows that Open fetched nothing for a job other than the module's.
        UI_OCR.Instance.hWindow_Final1.Image = null;
        System.Windows.Forms.TreeView tree = UI_Tool.M_instance.jobView;
        tree.SelectedNode = tree.Nodes.Add(new Cthread("流程2").jobName);
        UI_OCR.Instance.Open(ocr);
        Assert.Null(UI_OCR.Instance.hWindow_Final1.Image);
        tree.SelectedNode = tree.Nodes[0];
        ocr.Getimage();
        Assert.Equal(2, ocr.listregion.Count);
        Assert.NotNull(UI_OCR.Instance.hWindow_Final1.Image);
        source.AddOutPutParam("文本", DataType.String.ToString(), "AB");
        // The link now names a string output, so the fetch has no image and writes 获取对象失败 to the
        // output panel.
        ocr.Linkstring1 = "图像源.文本";
        UI_Out.M_instance.textBox.Clear();
        ocr.Getimage();
        Assert.Equal("获取对象失败", UI_Out.M_instance.textBox.Text.Trim());
    }

    [Fact]
    public void RunWithNeitherCheckPassesAndReadsNothing()
    {
        OCR ocr = Publish("A");
        // The output name does not exist, so the region link resolves to null. With neither check
        // set, the run still passes and writes no result.
        ocr.Linkstring0 = "图像源.无";
        Assert.True(ocr.ExeModule());
        Assert.Equal(true, Output("模块运行状态"));
        Assert.Empty(job.ResultsDic);
    }

    [Fact]
    public void CountCheckPassesOnlyOnTheExactCount()
    {
        OCR ocr = Publish("AB");
        ocr.bNumCheck = true;
        ocr.Num = 2;
        Assert.True(ocr.ExeModule());
        Assert.Equal(("OK,2,", "100;0;green;20;字符数量：2", "字符数量为2"), (Summary(), Output("字符数量"), UI_OCR.Instance.lbResult.Text));
        ocr.Num = 3;
        Assert.False(ocr.ExeModule());
        Assert.Equal(("NG,2,", "100;0;red;20;字符数量：2"), (Summary(), Output("字符数量")));
    }

    [Fact]
    public void CharacterCheckReadsTheRegionsInReadingOrderAndDrawsThem()
    {
        OCR ocr = Publish("AB", "7");
        UI_OCR.Instance.Open(ocr);
        ocr.bNumCheck = ocr.bOCRCheck = true;
        ocr.Num = 3;
        ocr.checkOcr = "AB7";
        Assert.True(ocr.ExeModule());
        Assert.Equal(("OK,3,AB7", "AB7", "120;0;green;20;字符：AB7", "字符数量为3 字符:AB7"),
            (Summary(), Output("字符"), Output("字符内容"), UI_OCR.Instance.lbResult.Text));
        Assert.Equal(Color.Red.ToArgb(), ((Bitmap)UI_OCR.Instance.hWindow_Final1.Image).GetPixel(8, 20).ToArgb());
        ocr.bNumCheck = false;
        ocr.checkOcr = "AB1";
        Assert.False(ocr.ExeModule());
        Assert.Equal(("NG,AB7", "120;0;red;20;字符：AB7"), (Summary(), Output("字符内容")));
        // An empty region list reads no characters, so the character check fails with empty text.
        source.AddOutPutParam("字符区域", "List", new List<HRegion>());
        Assert.False(ocr.ExeModule());
        Assert.Equal("NG,", Summary());
    }

    [Fact]
    public void RegionThatFitsNoGlyphIsRejected()
    {
        // '*' fills the whole 5x7 patch. Every glyph differs from it in more than a quarter of its
        // cells, so it reads as the rejection class.
        OCR ocr = Publish("A*");
        ocr.bOCRCheck = true;
        ocr.checkOcr = "AB";
        Assert.False(ocr.ExeModule());
        Assert.Equal("NG,A" + HOCRMlp.Rejection, Summary());
    }

    [Fact]
    public void FailedRunIsFalseAndLogged()
    {
        OCR ocr = Publish("A");
        ocr.bNumCheck = true;
        ocr.Linkstring0 = "图像源.无";
        string log = Path.Combine(Configuration.Systempath, "Error.log");
        // Deleting the log first ensures the Contains check only sees what this run wrote.
        File.Delete(log);
        Assert.False(ocr.ExeModule());
        Assert.Equal(false, Output("模块运行状态"));
        Assert.Contains("NullReferenceException", File.ReadAllText(log));
    }

    [Fact]
    public void SavedModuleKeepsItsSettingsAndRunsAsBefore()
    {
        OCR ocr = Publish("AB", "7");
        ocr.bOCRCheck = true;
        ocr.checkOcr = "AB7";
        MemoryStream stream = new MemoryStream();
        // ToolBase outputs are NonSerialized, so the copy carries only its settings. Swapping it
        // into L_toolList lets Output and Summary read the copy's run.
        new BinaryFormatter().Serialize(stream, ocr);
        stream.Position = 0;
        OCR loaded = (OCR)new BinaryFormatter().Deserialize(stream);
        job.L_toolList[job.L_toolList.IndexOf(ocr)] = loaded;
        Assert.Equal(("AB7", "图像源.字符区域", 1), (loaded.checkOcr, loaded.Linkstring0, loaded.L_regions.Count));
        Assert.True(loaded.ExeModule());
        Assert.Equal("OK,AB7", Summary());
    }

    [Fact]
    public void DataUpStoresThePoseOnlyWithResultsAndFindItemByNameGivesTheFirstMatch()
    {
        // With no lines, the source still publishes a blank image and an empty region list.
        OCR ocr = Publish();
        ocr.point1.Point = new PointF(1, 2);
        ocr.point1.U = 3;
        // With L_result0 empty, DataUp stores no pose. With one result, two calls still leave a
        // single pose.
        ocr.DataUp();
        Assert.Empty(ocr.templatePose);
        ocr.L_result0.Add(new XYU());
        ocr.DataUp();
        ocr.DataUp();
        XYU pose = Assert.Single(ocr.templatePose);
        Assert.Equal((1f, 2f, 3.0), (pose.Point.X, pose.Point.Y, pose.U));
        ItemType first = new ItemType("滤波", "均值", null);
        ocr.L_prePorcessing.AddRange(new[] { new ItemType("滤波", "中值", null), first, new ItemType("滤波", "均值", null) });
        // Two items share the name 均值, and the first added one is expected back.
        Assert.Same(first, ocr.FindItemByName("均值"));
        Assert.Null(ocr.FindItemByName("无"));
    }
}
