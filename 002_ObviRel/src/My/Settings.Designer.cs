using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ObviRel.My
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal sealed class MySettings : ApplicationSettingsBase
    {
        private static MySettings defaultInstance = (MySettings)Synchronized(new MySettings());

        [DebuggerNonUserCode()]
        public MySettings()
        {
        }

        public static MySettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [ApplicationScopedSetting()]
        [DefaultSettingValue("Data Source=dbserver.example\\SQLEXPRESS;Initial Catalog=Timepaq;Persist Security Info=True;User ID=sa;Password=YOUR_PASSWORD")]
        [DebuggerNonUserCode()]
        public string TimepaqConnectionString
        {
            get
            {
                return Conversions.ToString(this["TimepaqConnectionString"]);
            }
        }
    }
}

namespace ObviRel.My
{
    [HideModuleName()]
    [DebuggerNonUserCode()]
    [StandardModule()]
    internal sealed class MySettingsProperty
    {
        [HelpKeyword("My.Settings")]
        internal static MySettings Settings
        {
            get
            {
                return MySettings.Default;
            }
        }
    }
}
