using System.Globalization;
using System.Resources;

namespace ObvaTia.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("ObvaTia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string app_version => ResourceManager.GetString("app_version", Culture);

        internal static string app_commit => ResourceManager.GetString("app_commit", Culture);

        internal static string app_author => ResourceManager.GetString("app_author", Culture);

        internal static string app_copyright => ResourceManager.GetString("app_copyright", Culture);
    }
}
