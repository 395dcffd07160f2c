using System.Windows.Forms;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    /// <summary>
    /// A supported hot key and whether it is currently registered with Windows under Id.
    /// </summary>
    internal class HotKey
    {
        public int Id { get; set; }
        public int Modifiers { get; set; }
        public Keys Key { get; set; }
        public bool IsRegistered { get; set; }
    }
}
