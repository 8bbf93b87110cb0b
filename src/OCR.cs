/*
 * Runs a character-recognition check on a linked image and a linked list of character regions
 * taken from the job's outputs. It can check that the region count equals an expected number, and
 * it can classify the regions with an MLP OCR classifier and compare the joined text with an
 * expected string. The constructor links the image, draws a default rectangle and loads the
 * classifier file. ExeModule calls Getimage before each run that has a check enabled, then reports
 * through output parameters and an OK/NG record in the job's ResultsDic under the module name.
 * OnDeserialized rebuilds the non-serialized Halcon objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using Kintai.VisionCore;
using System.Drawing.Imaging;
using ViewWindow.Model;
using HalconDotNet;
using kintaidotnet.opencvHelper;
using static QT.VisionWindow.Model.Define;
using QT.VisionWindow.Model;

namespace ZenviNo
{
    [Serializable]
    [Category("模块列表"), DisplayName("字符识别")]
    public class OCR : ToolBase
    {
        /// <summary>
        /// 是否判断字符数量
        /// </summary>
        internal bool bNumCheck = false;
        /// <summary>
        /// 是否判断字符
        /// </summary>
        internal bool bOCRCheck = false;
        /// <summary>
        /// 字符个数
        /// </summary>
        internal int Num = 1;
        /// <summary>
        /// 判断字符
        /// </summary>
        internal string checkOcr = "";

        /// <summary>
        /// MLP OCR classifier used by ExeModule; it is loaded from the Industrial classifier file
        /// in the constructor and loaded again after deserialization when it comes back null.
        /// </summary>
        internal HOCRMlp ocrHandle = new HOCRMlp();
        List<XYU> result = new List<XYU>();
        /// <summary>
        /// Output name of the linked image; while it is null, Getimage leaves inputImage unchanged.
        /// </summary>
        internal string Linkstring1 = null;
        /// <summary>
        /// Output name of the linked region list; while it is null, Getimage leaves listregion
        /// unchanged.
        /// </summary>
        internal string Linkstring0 = null;

        internal int lineWidth = 1;

        internal SortMode sortMode = SortMode.横向;

        #region 圆和直线相关
        #region 直线

        internal bool displaySearchRegion = true;

        internal bool displayCross = true;

        internal bool displayOutCircle = false;

        /// <summary>
        /// 仅用于显示圆
        /// </summary>
        [NonSerialized]
        internal HObject outputRegion = new HObject();
        /// <summary>
        /// 仅用于显示区域
        /// </summary>
        [NonSerialized]
        internal HObject inputSearchRegion = new HObject();
        #endregion
        #endregion

        #region 提取轮廓参数
        /// <summary>
        /// 是否显示轮廓
        /// </summary>
        internal bool displayRegion = true;

        /// <summary>
        /// 最小阈值
        /// </summary>
        internal int minThreshold = 1;
        /// <summary>
        /// 最大阈值
        /// </summary>
        internal int maxThreshold = 254;

        /// <summary>
        /// 阈值
        /// </summary>
        internal string Method = "max_separability";

        /// <summary>
        /// 运动状态
        /// </summary>
        internal string Lighdark = "dark";

        private object obj = new object();
        #endregion
        internal FillMode regionDrawMode = FillMode.Margin;
        internal int spanPixelNum = 100;

        internal FillMode outCircleDrawMode = FillMode.Margin;

        /// <summary>
        /// Receives the default 50,50,400,400 rectangle that the constructor draws through
        /// genRect1.
        /// </summary>
        internal List<ROI> L_regions = new List<ROI>();
        internal RegionType searchRegionType = RegionType.矩形;
        internal Threshtype searchThreshtype = Threshtype.threshold;

        internal List<SelectItem> L_select = new List<SelectItem>();
        internal List<ItemType> L_prePorcessing = new List<ItemType>();

        /// <summary>
        /// A job must be selected in the job tree, because SelectedNode is read directly. The link
        /// name has to be set before Getimage, or no image would be fetched.
        /// </summary>
        public OCR()
        {
            Linkstring1 = Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).GetoneImage();
            UI_OCR.Instance.linkControls1.Text = Linkstring1;
            Getimage();
            UI_OCR.Instance.hWindow_Final1.viewWindow.genRect1(50, 50, 400, 400, ref L_regions);
            ocrHandle.ReadOcrClassMlp(Configuration.Systempath + "\\Config\\ocr\\Industrial_0-9A-Z_Rej.omc");

        }


        /// <summary>
        /// Linear search that returns the first entry whose itemName matches, or null when there is
        /// none.
        /// </summary>
        internal ItemType FindItemByName(string itemName)
        {
            for (int i = 0; i < L_prePorcessing.Count; i++)
            {
                if (L_prePorcessing[i].itemName == itemName)
                    return L_prePorcessing[i];
            }
            return null;
        }


        /// <summary>
        /// Pushes the saved settings into the OCR window controls. The numeric box accepts Num only
        /// inside its own minimum and maximum range.
        /// </summary>
        internal void LoadFrom()
        {
            UI_OCR.Instance.cRadioBox4.Checked = bNumCheck;
            UI_OCR.Instance.cRadioBox3.Checked = bOCRCheck;
            UI_OCR.Instance.cNumericUpDown1.Value = Num;
            UI_OCR.Instance.textBox1.Text = checkOcr;
        }
        [NonSerialized]
        private HImage searchRegionImage;
        [NonSerialized]
        internal HImage inputImage;
        [NonSerialized]
        private Cthread unitCell;
        [NonSerialized]
        internal List<HRegion> listregion = new List<HRegion>();
        [NonSerialized]
        HRegion SehRegion;
        /// <summary>
        /// Pulls the linked image and the linked region list from the job's outputs; any failure is
        /// reported on the output panel instead of being thrown, and drops both so no run uses old ones.
        /// </summary>
        internal void Getimage()
        {
            try
            {
                // The job is resolved on first use and then cached; the field is not serialized,
                // so it is resolved again after loading.
                if (unitCell == null)
                {
                    unitCell = GetJoeName();
                }
                if (Linkstring1 != null)
                {
                    DataType dataType = UI_OCR.Instance.linkControls1.DataType;
                    // If the output is not an HImage, the cast throws and the catch below clears
                    // both inputs.
                    inputImage = (HImage)unitCell.GeOutPutParamByName(Linkstring1, dataType);
                }

                if (Linkstring0 != null)
                {
                    DataType dataType = UI_OCR.Instance.linkControls2.DataType;
                    listregion = (List<HRegion>)unitCell.GeOutPutParamByName(Linkstring0, dataType);
                }
                if (inputImage != null)
                {
                    // The image is drawn only when the OCR window is open and showing this same
                    // job, so a run in another job does not replace the view.
                    if (UI_OCR.Instance.Visible)
                    {
                        if (unitCell.jobName == Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).jobName)
                        {
                            UI_OCR.Instance.hWindow_Final1.HobjectToHimage(inputImage);
                        }
                    }
                }
            }
            catch
            {
                UI_Out.M_instance.Output("获取对象失败", Color.Red);
                inputImage = null;
                listregion = null;
            }
        }
        /// <summary>
        /// When L_result0 holds any entry, templatePose is replaced by a single pose copied from
        /// point1, so it holds exactly one pose afterwards.
        /// </summary>
        internal void DataUp()
        {
            if (L_result0.Count != 0)
            {
            #region 模板位置
            templatePose.Clear();
            XYU pose = new XYU();
            pose.Point.X = point1.Point.X;
            pose.Point.Y = point1.Point.Y;
            pose.U = point1.U;
            templatePose.Add(pose);
            #endregion
        }
        }
        internal List<XYU> L_result0 = new List<XYU>();
        internal XYU L_result1 = new XYU();


        internal XYU point1 = new XYU();
        [NonSerialized]
        private HRegion resultRegion = new HRegion();

        internal List<XYU> templatePose = new List<XYU>();
        [NonSerialized]
        private CommonResult commonResult = new CommonResult();
        [NonSerialized]
        private List<CommonResult> ResultsList = new List<CommonResult>();
        internal void Click_Result_List(DataGridView dgv, DataGridViewCellEventArgs e)
        {

        }
        internal void ClickResultDgv(DataGridViewCellEventArgs e)
        {

        }
        /// <summary>
        /// Each run fetches fresh inputs, rebuilds this module's result list and evaluates the
        /// enabled checks. Any failing check makes the result false, and any exception is logged
        /// and reported as a failed run.
        /// </summary>
        public override bool ExeModule()
        {
            try
            {
                bool result = true;
                UI_OCR.Instance.lbResult.Text = "";
                // A skipped module still publishes a true run state, so the steps after it see a
                // pass.
                if (bNumCheck == false && bOCRCheck == false)
                {//如果字符数量和字符都为假则相当于是跳过了
                    AddOutPutParam("模块运行状态", DataType.Bool.ToString(), true);
                    return true;
                }

                Getimage();

                DelectOutput();
                // The same list instance is registered in the job's dictionary, so clearing it
                // here or in the else branch keeps one record per run.
                if (ResultsList == null)
                    ResultsList = new List<CommonResult>();
                if (ResultsList.Count > 0)
                    ResultsList.Clear();
                if (unitCell.ResultsDic == null)
                    unitCell.ResultsDic = new Dictionary<string, List<CommonResult>>();
                if (!unitCell.ResultsDic.ContainsKey(ModuleParam.ModuleName))
                {
                    unitCell.ResultsDic.Add(ModuleParam.ModuleName, ResultsList);
                }
                else
                {
                    unitCell.ResultsDic[ModuleParam.ModuleName].Clear();
                }
                commonResult = new CommonResult();
                string readText = string.Empty;

                // If Getimage failed, listregion is null, and Count throws into the catch, which
                // fails the run.
                if (bNumCheck)//true则判断字符数量
                {
                    if (listregion.Count != Num)
                    {
                        result = false;
                        // Example: with Num 3 and two regions, the label is "100;0;red;20;字符数量：2"
                        // and the run fails.
                        string label = 100 + ";" + 0 + ";red;" + 20 + ";" + string.Empty + "字符数量：" + listregion.Count;
                        AddOutPutParam("字符数量", DataType.String.ToString(), label);
                    }
                    else
                    {
                        string label = 100 + ";" + 0 + ";green;" + 20 + ";" + string.Empty + "字符数量：" + listregion.Count;
                        AddOutPutParam("字符数量", DataType.String.ToString(), label);
                    }
                    UI_OCR.Instance.lbResult.Text = "字符数量为" + listregion.Count;
                }
                if (bOCRCheck)
                {
                    // With no regions nothing is classified and the empty text is compared below.
                    if (listregion.Count > 0)
                    {

                        HTuple confidences = new HTuple();
                        HRegion hRegion = new HRegion();
                        // The first region is taken as the start, and each further region is
                        // concatenated onto it to give one multi-region object for sorting and
                        // classification.
                        for (int i = 0; i < listregion.Count; i++)//连接数组中所有区域
                        {

                            if (i == 0)
                            {
                                hRegion = listregion[0];
                            }
                            else
                                hRegion = hRegion.ConcatObj(listregion[i]);
                        }
                        // Orders the characters by row in ascending order, so the classes come
                        // back in reading order and the joined text can match checkOcr.
                        hRegion = hRegion.SortRegion("character", "true", "row");//按照行数遍历区域
                        // Returns one class per region in the sorted order; the confidences are not
                        // used for the verdict.
                        HTuple classes = ocrHandle.DoOcrMultiClassMlp(hRegion, inputImage, out confidences);
                        for (int i = 0; i < classes.TupleLength(); i++)
                        {
                            // Joins the classes through HTuple concatenation; for example, classes
                            // A, 1 and B give "A1B".
                            readText = (HTuple)readText + classes.TupleSelect(i);
                        }

                        // Exact, case-sensitive comparison with the expected text.
                        if (readText != checkOcr)
                        {
                            result = false;
                            string label = 120 + ";" + 0 + ";red;" + 20 + ";" + string.Empty + "字符：" + readText;
                            AddOutPutParam("字符内容", DataType.String.ToString(), label);
                        }
                        else
                        {
                            string label = 120 + ";" + 0 + ";green;" + 20 + ";" + string.Empty + "字符：" + readText;
                            AddOutPutParam("字符内容", DataType.String.ToString(), label);
                        }
                        UI_OCR.Instance.lbResult.Text +=   " 字符:" + readText;
                        AddOutPutParam("字符", DataType.String.ToString(), readText);
                        if (UI_OCR.Instance.Visible == true)
                        {
                            //主线程更新
                            if (unitCell.jobName == Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text).jobName)
                            {
                                UI_OCR.Instance.hWindow_Final1.DispObj(hRegion);
                            }
                        }

                    }
                    else if (readText != checkOcr)
                        result = false;
                }
                // Record format is the verdict, then the region count when the count check is on,
                // then the read text. Examples are "NG,2,A1B", "OK,A1B" with only the OCR check
                // on, and "OK,3," with only the count check on.
                if (result)
                    commonResult.str += "OK,";
                else
                    commonResult.str += "NG,";
                if (bNumCheck == true)
                {
                    commonResult.str += listregion.Count.ToString() + ",";
                }
                commonResult.str += readText;

                ResultsList.Add(commonResult);
                // Writes the list back under the module name, so the dictionary entry matches
                // ResultsList even when it held a different list before.
                unitCell.ResultsDic[ModuleParam.ModuleName] = ResultsList;
                AddOutPutParam("模块运行状态", DataType.Bool.ToString(), result);
                return result;
            }
            catch (Exception e)
            {
                AddOutPutParam("模块运行状态", DataType.Bool.ToString(), false);
                Log.SaveError(e);
                return false;
            }
        }

        /// <summary>
        /// Non-serialized fields come back null after loading. They are recreated here so that
        /// Getimage and ExeModule can use them, and listregion starts empty until the next fetch.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (result == null)
            {
                result = new List<XYU>();
            }
            if (outputRegion == null)
            {
                outputRegion = new HObject();
            }
            if (inputSearchRegion == null)
            {
                inputSearchRegion = new HObject();

            }
            if (searchRegionImage == null)
            {
                searchRegionImage = new HImage();

            }
            if (listregion == null)
            {
                listregion = new List<HRegion>();

            }
            if (ocrHandle==null)
            {
                ocrHandle = new HOCRMlp();

                // Runs only when the classifier itself was not restored, reading the same file the
                // constructor uses.
                ocrHandle.ReadOcrClassMlp(Configuration.Systempath + "\\Config\\ocr\\Industrial_0-9A-Z_Rej.omc");
            }
        }
    }
    /// <summary>
    /// Entry of the preprocessing list: a type label, the name that FindItemByName matches, and the
    /// item object. Entries start out enabled.
    /// </summary>
    [Serializable]
    internal class ItemType
    {
        internal string type;
        internal string itemName;
        internal itemBase item;
        internal bool enable = true;
        internal ItemType(string type, string itemName, itemBase item)
        {
            this.type = type;
            this.itemName = itemName;
            this.item = item;
        }
    }
    /// <summary>
    /// Empty serializable base for the item objects held by ItemType.
    /// </summary>
    [Serializable]
    public class itemBase
    {
        public itemBase()
        {
        }
    }
}
