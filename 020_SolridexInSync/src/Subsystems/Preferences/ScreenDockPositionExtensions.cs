namespace Solridex.InSync.Subsystems.Preferences
{
    public static class ScreenDockPositionExtensions
    {
        /// <summary>
        /// Returns the label shown for a dock position, or null for any value without a case here.
        /// </summary>
        public static string ToDisplayText(this ScreenDockPosition position)
        {
            switch (position)
            {
                case ScreenDockPosition.None:
                    return "None";
                case ScreenDockPosition.Bottom:
                    return "Bottom";
                case ScreenDockPosition.Top:
                    return "Top";
                default:
                    return null;
            }
        }
    }
}
