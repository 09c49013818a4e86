namespace ZigBeeExplorer.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZigBeeExplorer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap ico_zb_search_search
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ico_zb_search_search"); }
        }

        internal static global::System.Drawing.Bitmap ico_zb_search_list
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ico_zb_search_list"); }
        }

        internal static global::System.Drawing.Bitmap ico_zb_search_tree
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ico_zb_search_tree"); }
        }

        internal static global::System.Drawing.Bitmap ico_zb_search_diagram
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ico_zb_search_diagram"); }
        }

        internal static global::System.Drawing.Bitmap search_gif
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("search_gif"); }
        }
    }
}
