/*
 * Per-user settings that keep the main window's restore bounds and window state. Default returns
 * one shared instance wrapped by Synchronized for thread-safe access, and changes reach disk only
 * when Save is called on it.
 */
namespace WpfPdfReader.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The default string is read as x, y, width, height, giving a 1024 by 768 window at the
        /// top-left corner.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0,1024,768")]
        public global::System.Windows.Rect MainRestoreBounds {
            get {
                return ((global::System.Windows.Rect)(this["MainRestoreBounds"]));
            }
            set {
                this["MainRestoreBounds"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to a window that is neither minimized nor maximized.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.WindowState MainWindowState {
            get {
                return ((global::System.Windows.WindowState)(this["MainWindowState"]));
            }
            set {
                this["MainWindowState"] = value;
            }
        }
    }
}
