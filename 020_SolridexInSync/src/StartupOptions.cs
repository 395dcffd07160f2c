using System;
namespace Solridex.InSync
{
    /// <summary>
    /// With no matching argument, flags stay false and the path and URI stay null.
    /// </summary>
    public class StartupOptions
    {
        public bool RunAtStartup { get; set; }
        public bool RemoveRunAtStartup { get; set; }
        public bool RunAdminRunAtStartup { get; set; }
        public bool DisplayHome { get; set; }
        public string UploadFilePath { get; set; }
        public Uri AuthorizationResponseMessage { get; set; }

        /// <summary>
        /// If true, then last used server will be cleared(logged into InSync)
        /// </summary>
        public bool ChangeServer { get; set; }
    }
}
