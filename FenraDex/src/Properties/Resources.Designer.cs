namespace FenraDex.Properties
{
    /// <summary>
    /// 强类型资源类：图片在 Resources.resx 中，交易图标按名称经 ResourceManager 读取
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("FenraDex.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap logo_print
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("logo_print"); }
        }

        internal static System.Drawing.Bitmap start
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("start"); }
        }

        internal static System.Drawing.Bitmap loading
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("loading"); }
        }

        internal static System.Drawing.Bitmap logo1
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("logo1"); }
        }
    }
}
