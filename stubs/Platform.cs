// Stand-in for the vision platform (Kintai.VisionCore) that loads the module: only the members the
// module, its form, the example and the tests call, doing the plain work they rest on.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Kintai.VisionCore
{
    public enum DataType { Bool, String, HImage }

    public class CommonResult
    {
        public string str;
    }

    [Serializable]
    public class ModuleParam
    {
        public string ModuleName;
    }

    /// <summary>
    /// A module of a job; its outputs are not saved.
    /// </summary>
    [Serializable]
    public abstract class ToolBase
    {
        public ModuleParam ModuleParam = new ModuleParam();
        [NonSerialized]
        private Dictionary<string, object> outputs;
        internal Dictionary<string, object> Outputs => outputs ?? (outputs = new Dictionary<string, object>());

        public abstract bool ExeModule();

        public void AddOutPutParam(string name, string type, object value) => Outputs[name] = value;

        public void DelectOutput() => Outputs.Clear();

        /// <summary>
        /// The job selected in the tool tree.
        /// </summary>
        public Cthread GetJoeName() => Cthread.FindJobByName(UI_Tool.M_instance.jobView.SelectedNode.Text);
    }

    /// <summary>
    /// A job (流程): its modules run in order, and a link "模块名.输出名" names an output of one.
    /// </summary>
    public class Cthread
    {
        private static readonly List<Cthread> jobs = new List<Cthread>();
        public string jobName;
        public List<ToolBase> L_toolList = new List<ToolBase>();
        public Dictionary<string, List<CommonResult>> ResultsDic = new Dictionary<string, List<CommonResult>>();

        public Cthread(string jobName)
        {
            this.jobName = jobName;
            jobs.Add(this);
        }

        public static Cthread FindJobByName(string name) => jobs.Find(job => job.jobName == name);

        /// <summary>
        /// The link of the first image output of the job's modules, or null.
        /// </summary>
        public string GetoneImage()
        {
            foreach (ToolBase tool in L_toolList)
                foreach (KeyValuePair<string, object> output in tool.Outputs)
                    if (output.Value is HalconDotNet.HImage)
                        return tool.ModuleParam.ModuleName + "." + output.Key;
            return null;
        }

        public object GeOutPutParamByName(string link, DataType dataType)
        {
            string[] names = link.Split('.');
            ToolBase tool = L_toolList.Find(t => t.ModuleParam.ModuleName == names[0]);
            object value = null;
            if (tool != null && names.Length > 1)
                tool.Outputs.TryGetValue(names[1], out value);
            return value;
        }
    }

    public static class Configuration
    {
        public static string Systempath = AppDomain.CurrentDomain.BaseDirectory;
    }

    public static class Log
    {
        public static void SaveError(Exception e) =>
            File.AppendAllText(Path.Combine(Configuration.Systempath, "Error.log"), DateTime.Now + " " + e + Environment.NewLine);
    }

    /// <summary>
    /// The tool window: its tree holds the jobs.
    /// </summary>
    public class UI_Tool : Form
    {
        public static UI_Tool M_instance = new UI_Tool();
        public TreeView jobView = new TreeView { Dock = DockStyle.Fill };

        public UI_Tool() => Controls.Add(jobView);
    }

    /// <summary>
    /// The output panel: one coloured line a message.
    /// </summary>
    public class UI_Out
    {
        public static UI_Out M_instance = new UI_Out();
        public RichTextBox textBox = new RichTextBox();

        public void Output(string text, Color color)
        {
            textBox.SelectionStart = textBox.TextLength;
            textBox.SelectionColor = color;
            textBox.AppendText(text + Environment.NewLine);
        }
    }

    /// <summary>
    /// A text box holding a link, with the type of the output it names.
    /// </summary>
    public class LinkControls : TextBox
    {
        public DataType DataType { get; set; }
    }
}
