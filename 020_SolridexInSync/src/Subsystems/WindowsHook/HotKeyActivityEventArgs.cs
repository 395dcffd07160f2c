using System.Windows.Forms;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    /// <summary>
    /// A registered hot key was pressed. Handlers set Handled or SuppressKeyPress to consume it.
    /// </summary>
    public class HotKeyActivityEventArgs : KeyEventArgs
    {
        public HotKeyActivityEventArgs(Keys key)
            : base(key)
        {
        }
    }
}
