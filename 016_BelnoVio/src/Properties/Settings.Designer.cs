namespace BelnoVio.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/support/firewall")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string firewallLink {
            get {
                return ((string)(this["firewallLink"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/support/strategy_network")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string helpUri {
            get {
                return ((string)(this["helpUri"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/strategies/version?id=")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string versionPageUri {
            get {
                return ((string)(this["versionPageUri"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/strategies/strategy?id=")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string strategyPageUri {
            get {
                return ((string)(this["strategyPageUri"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/strategies")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string homePageUri {
            get {
                return ((string)(this["homePageUri"]));
            }
        }
    }
}
