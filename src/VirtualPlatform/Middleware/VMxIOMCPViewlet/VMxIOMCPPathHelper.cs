using System;
using System.IO;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    public static class VMxIOMCPPathHelper
    {
        /// <summary>
        /// The viewlet's data folder under the user's local application data folder.
        /// </summary>
        public static string GetLocalUserMCPViewletDataDirPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VMxIOMCPViewlet");
        }
    }
}
