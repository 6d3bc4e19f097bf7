/*
 * Gives the project one shared Microsoft.VisualBasic Computer object, built once when the class is
 * first used and returned unchanged by every read of the Computer property.
 */
#pragma warning disable 1591

namespace Capture2.My {
    
    
    [global::Microsoft.VisualBasic.HideModuleNameAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal static class MyProject {
        
        private static readonly global::Microsoft.VisualBasic.Devices.Computer computer = new global::Microsoft.VisualBasic.Devices.Computer();
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Computer")]
        internal static global::Microsoft.VisualBasic.Devices.Computer Computer {
            get {
                return computer;
            }
        }
    }
}
#pragma warning restore 1591
