/*
 * Holds one ApplicationBase, created when the class is first initialized, and hands that same
 * instance to every caller of the static Application property.
 */
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;

namespace ObviRel.My
{
    [HideModuleName()]
    [StandardModule()]
    internal sealed class MyProject
    {
        private static readonly ApplicationBase m_AppObject = new ApplicationBase();

        [HelpKeyword("My.Application")]
        internal static ApplicationBase Application
        {
            [DebuggerHidden()]
            get
            {
                return m_AppObject;
            }
        }
    }
}
