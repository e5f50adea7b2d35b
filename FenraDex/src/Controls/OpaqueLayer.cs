/*
 * Draws a semi-transparent rectangle over a parent control, optionally with a loading image and a
 * message label. ShowLayer builds a new layer, adds it to the given parent, docks it to fill and
 * brings it to the front, and HideLayer hides and disposes it. The alpha level, the image box, the
 * label and the current layer are static fields. So every instance shares one alpha value, and
 * HideLayer can reach only the layer shown last. The window uses a transparent extended style and
 * skips background painting, so OnPaint blends its fill over whatever lies beneath.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenraDex.Controls
{
    [ToolboxBitmap(typeof(OpaqueLayer))]
    public class OpaqueLayer : Control
    {
        /// <summary>
        /// The parameterless constructor uses alpha 125, about 49% opacity (125/255), and builds
        /// the image and label. The full constructor sets the shared alpha before any paint. When
        /// the image is wanted, it creates new static image and label controls, which replace those
        /// of any earlier layer. Their positions are worked out from this control's size at
        /// construction, before it is docked to a parent, and ShowLayer later sets the label's
        /// horizontal position again.
        /// </summary>
        public OpaqueLayer()
            : this(125, true)
        {
        }

        #region 定义私有的字段和变量

        //添加是否使用透明色字段,默认是使用透明色
        private bool _transparentBG = true;
        //指定我的控件的基数的参数,用来叠加
        private static int _alpha = 125;
        //定义组件容器变量
        private System.ComponentModel.Container components = new System.ComponentModel.Container();
        //定义PictureBox对象变量
        private static PictureBox pictureBox_Loading;
        //定义label对象变量
        private static Label labelInfo;
        //定义mUpdateOpaqueLayer变量
        private static OpaqueLayer m_OpaqueLayer;

        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化OpaqueLayer的构造函数
        /// </summary>
        /// <param name="Alpha">设置程序遮罩层的级别</param>
        /// <param name="IsShowLoadingImage">判断是否加载图形下载进度条</param>
        public OpaqueLayer(int Alpha, bool IsShowLoadingImage)
        {
            //设置控件要使用Alpha进行绘图的值
            SetStyle(ControlStyles.Opaque, true);
            //初始化控件
            CreateControl();
            //调用当前OpaqueLayer的Alpha值设置透明度
            _alpha = Alpha;
            //判断是否使用加载图片,加载图片是动态的,直接从资源文件中获取的.
            if (IsShowLoadingImage)
            {
                //实例化PictureBox对象变量
                pictureBox_Loading = new PictureBox();
                //指定PictureBox的背景色
                pictureBox_Loading.BackColor = System.Drawing.Color.White;
                //设置图片的路径
                pictureBox_Loading.Image = FenraDex.Properties.Resources.loading;
                //指定PictureBox对象变量的名称
                pictureBox_Loading.Name = "pictureBox_Loading";
                //指定PictureBox对象变量的大小
                pictureBox_Loading.Size = new System.Drawing.Size(48, 48);
                //指定PictureBox对象变量的原始大小
                pictureBox_Loading.SizeMode = PictureBoxSizeMode.AutoSize;
                //指定PictureBox的位置
                pictureBox_Loading.Location = new System.Drawing.Point(Location.X + (Width - pictureBox_Loading.Width) / 2, Location.Y + (Height - pictureBox_Loading.Height) / 2);
                //取消锚定
                pictureBox_Loading.Anchor = AnchorStyles.None;
                //绘制的时候不可见
                pictureBox_Loading.Visible = false;
                //指定PictureBox的背景色透明
                pictureBox_Loading.BackColor = System.Drawing.Color.Transparent;
                //添加控件对象
                this.Controls.Add(pictureBox_Loading);
                //实例化label对象变量
                labelInfo = new Label();
                //取消锚定
                labelInfo.Anchor = AnchorStyles.None;
                //自动调整控件大小
                labelInfo.AutoSize = true;
                //设定字体样式
                labelInfo.Font = new System.Drawing.Font("宋体", 15F);
                //取得名称
                labelInfo.Name = "labelInfo";
                //设定对象变量显示的文字
                labelInfo.Text = ("加载中，请稍候... ...");
                //指定控件显示文本的颜色
                labelInfo.ForeColor = Color.DodgerBlue;
                //指定控件显示文字的对齐方式
                labelInfo.TextAlign = ContentAlignment.MiddleCenter;
                //指定控件的位置
                labelInfo.Location = new System.Drawing.Point(Location.X - Width / 2 - labelInfo.Width / 2, pictureBox_Loading.Location.Y + pictureBox_Loading.Height + 10);
                //指定控件的可见性
                labelInfo.Visible = true;
                //指定控件背景色
                labelInfo.BackColor = System.Drawing.Color.LightBlue;
                //指定控件边框风格
                labelInfo.BorderStyle = BorderStyle.FixedSingle;
                //指定显示文本周围的空白值
                labelInfo.Padding = new Padding(4);
                //添加对象到控件
                this.Controls.Add(labelInfo);
            }
        }
        #endregion

        #region 显示OpaqueLayer控件的ShowLayer()方法
        /// <summary>
        /// 显示适应对象大小的遮罩层
        /// </summary>
        /// <param name="control">当前控件的父控件 主要用于设置遮罩层的范围</param>
        /// <param name="IsShowLoadingImage">判断是否显示加载图片</param>
        /// <param name="info">详细的提示信息</param>
        /// <param name="alpha">透明度</param>
        public static void ShowLayer(System.Windows.Forms.Control control, bool IsShowLoadingImage, string info, int alpha)
        {
            // Exceptions anywhere in setup are swallowed, so a null parent leaves the new layer
            // unattached and reports nothing. Each call makes a new layer and overwrites the
            // static reference, so HideLayer reaches only the newest one. The label's left edge is
            // set to minus half its width. Docking to fill then sizes the layer to the parent, and
            // BringToFront puts it above sibling controls so it covers them.
            try
            {
                //初始化m_OpaqueLayer 指定透明色的级别,进度条可见与否
                m_OpaqueLayer = new OpaqueLayer(alpha, IsShowLoadingImage);
                //把添加的控件加入到父对象当中
                control.Controls.Add(m_OpaqueLayer);
                //不加载图形时没有图形和提示文字
                if (IsShowLoadingImage)
                {
                    //指定加载图形可见
                    pictureBox_Loading.Visible = IsShowLoadingImage;
                    //指定提示文字的内容
                    labelInfo.Text = info;
                    //指定文字提示框的左右位置
                    labelInfo.Location = new System.Drawing.Point(-(labelInfo.Width / 2), labelInfo.Location.Y);
                }
                //设置遮罩项填充的范围
                m_OpaqueLayer.Dock = System.Windows.Forms.DockStyle.Fill;
                //呈现给用户的 Z 顺序。此属性的默认值 BringToFront
                m_OpaqueLayer.BringToFront();
                //启用状态
                m_OpaqueLayer.Enabled = true;
                //控制是否显示
                m_OpaqueLayer.Visible = true;
            }
            catch { }
        }

        #endregion

        #region 隐藏OpaqueLayer控件的HidenLayer()方法
        /// <summary>
        /// 隐藏OpaqueLayer的控件层
        /// </summary>
        public static void HideLayer()
        {
            // Hides, disables and disposes the last shown layer, which leaves its parent's Controls
            // collection, and drops the static reference. With no layer shown, nothing happens.
            try
            {
                //判断对象是否为空
                if (m_OpaqueLayer != null)
                {
                    //设置当前对象不可见
                    m_OpaqueLayer.Visible = false;
                    //让指定的控件对象可用或不可用
                    m_OpaqueLayer.Enabled = false;
                    //释放OpaqueLayer对象
                    m_OpaqueLayer.Dispose();
                    m_OpaqueLayer = null;
                }
            }
            catch { }
        }
        #endregion

        #region 释放资源所使用的方法Dispose()方法
        /// <summary>
        /// 释放资源所使用的方法
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal is the component container released; base.Dispose also
            // disposes child controls, including the image and label.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region 重绘背景位图的OnPaint()方法
        /// <summary>
        /// 引发Paint事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            //绘制的宽度和高度
            float x, y;
            // Pen and brush are made fresh on each paint and disposed at the end, so none outlive
            // the call.
            Pen pen;
            SolidBrush brush;
            // With TransparentBG on, the fill uses the shared alpha over BackColor's RGB, while
            // with it off BackColor's own alpha is used. Color.FromArgb throws for an alpha
            // outside 0 to 255, so an out-of-range Alpha fails here at paint time, not when it is
            // set.
            Color color;
            //如果设置透明色
            if (_transparentBG)
            {
                //获取表单的颜色信息
                color = Color.FromArgb(_alpha, BackColor);
                //定义样式
                pen = new Pen(color, 0);
                //指定颜色
                brush = new SolidBrush(color);
            }
            else
            {
                //定义绘制位图的样式
                pen = new Pen(BackColor, 0);
                //指定绘制的技术
                brush = new SolidBrush(BackColor);
            }
            // The base call raises Paint for any handlers before the layer draws, so their drawing
            // ends up under the fill.
            base.OnPaint(e);
            //获取绘制位图的大小
            Size size = this.Size;
            //指定绘制宽度
            x = size.Width;
            //指定绘制高度
            y = size.Height;
            //绘制图形的方法
            e.Graphics.DrawRectangle(pen, 0, 0, x, y); //画框
            // The fill covers the area from 0,0 to Width,Height in the same colour as the
            // one-pixel outline drawn by the zero-width pen.
            e.Graphics.FillRectangle(brush, 0, 0, x, y); //填充
            pen.Dispose();
            brush.Dispose();
        }
        #endregion

        #region 控制窗体大小的CreateParams属性
        /// <summary>
        /// 控制窗体大小的属性
        /// </summary>
        protected override CreateParams CreateParams
        {
            // WS_EX_TRANSPARENT makes Windows paint sibling windows beneath this one first.
            // Together with ControlStyles.Opaque, which stops the background being erased, this
            // lets the semi-transparent fill land on top of their pixels.
            get
            {
                //获取创建窗口的基本参数
                CreateParams createParams = base.CreateParams;
                //创建透明样式的窗口
                createParams.ExStyle |= 0x00000020; // WS_EX_TRANSPARENT
                return createParams;
            }
        }
        #endregion
        #region 创建MyOpaqueLayer的描述的PropertyBG自定义属性

        /// <summary>
        /// 属性描述
        /// </summary>
        [global::System.ComponentModel.Description("是否使用透明,默认为True")]
        [global::System.ComponentModel.Category("MyOpaqueLayer")]
        public bool TransparentBG
        {
            get { return this._transparentBG; }
            // Invalidate queues a repaint, so the fill switches between shared alpha and plain
            // BackColor without waiting for another paint trigger.
            set
            {
                this._transparentBG = value;
                this.Invalidate();
            }
        }
        #endregion

        #region 创建MyOpaqueLayer的描述的PropertyA的自定义属性

        [global::System.ComponentModel.Description("设置透明度")]
        [global::System.ComponentModel.Category("MyOpaqueLayer")]
        public int Alpha
        {
            get { return _alpha; }
            // This writes the static field, so every OpaqueLayer takes the new value at its next
            // paint, though only this one is invalidated; no range check is made.
            set
            {
                _alpha = value;
                Invalidate();
            }
        }
        #endregion
    }
}
