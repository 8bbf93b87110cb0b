// Stand-ins for the platform's helper libraries: the HALCON window control (ViewWindow.Model), the
// window's model enums (QT.VisionWindow.Model) and the pose type (kintaidotnet.opencvHelper).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using HalconDotNet;

namespace ViewWindow.Model
{
    [Serializable]
    public class ROI
    {
        public double row1, col1, row2, col2;
    }

    public class ViewWindow
    {
        public void genRect1(double row1, double col1, double row2, double col2, ref List<ROI> rois) =>
            rois.Add(new ROI { row1 = row1, col1 = col1, row2 = row2, col2 = col2 });
    }

    /// <summary>
    /// The image window: shows an image and draws regions over it.
    /// </summary>
    public class HWindow_Final : PictureBox
    {
        public ViewWindow viewWindow = new ViewWindow();

        public void HobjectToHimage(HImage image) => Image = new Bitmap(image.bitmap);

        public void DispObj(HObject obj)
        {
            using (Graphics graphics = Graphics.FromImage(Image))
                foreach (int[] r in ((HRegion)obj).rectangles)
                    graphics.DrawRectangle(Pens.Red, r[1], r[0], r[3] - r[1], r[2] - r[0]);
            Invalidate();
        }
    }
}

namespace QT.VisionWindow.Model
{
    public class Define
    {
        public enum SortMode { 横向 }
        public enum FillMode { Margin }
        public enum RegionType { 矩形 }
        public enum Threshtype { threshold }
    }

    [Serializable]
    public class SelectItem
    {
    }
}

namespace kintaidotnet.opencvHelper
{
    [Serializable]
    public class XYU
    {
        public PointF Point;
        public double U;
    }
}
