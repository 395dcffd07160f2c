namespace Solridex.InSync
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using Solridex.InSync;
    
    
    [CompilerGenerated, GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.5.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings) SettingsBase.Synchronized(new Settings());
        
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        
        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("CommonDocuments")]
        public string ApplicationDataPath
        {
            get
            {
                return (string) this["ApplicationDataPath"];
            }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool GlobalRunOnStartup
        {
            get
            {
                return (bool) this["GlobalRunOnStartup"];
            }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool EnableAnalytics
        {
            get
            {
                return (bool)this["EnableAnalytics"];
            }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("YOUR_OAUTH_CLIENT_ID")]
        public string OAuthClientId
        {
            get
            {
                return (string)this["OAuthClientId"];
            }
        }
        
        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("com.example.insync6://app/shadowsync/logincompleted")]
        public string OAuthLoginCompletedURL
        {
            get
            {
                return (string)this["OAuthLoginCompletedURL"];
            }
        }
    }
}
