using System;

namespace Solridex.WpfDockLibrary
{
    public static class DockPositionExtensions
    {
        /// <summary>
        /// The dock edge of the same name as the given position (for example a preference's Top
        /// or Bottom); null for a position that names no edge, such as None, or for no position.
        /// </summary>
        public static DockPosition? ToDockPosition(this Enum position)
        {
            var name = position?.ToString();
            if (name != null && Enum.IsDefined(typeof(DockPosition), name))
            {
                return (DockPosition)Enum.Parse(typeof(DockPosition), name);
            }
            return null;
        }
    }
}
