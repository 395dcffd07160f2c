namespace Solridex.InSync.RecMic
{
    /// <summary>
    /// The buttons of the RecMic family, numbered as the RecMic device library reports them. They
    /// reach listeners cast into MicrophoneDeviceButtonFunction.
    /// </summary>
    public enum RecMicDeviceButton
    {
        Auto,
        Center,
        CentreRec,
        Down,
        End,
        F1,
        F2,
        Forward,
        Play,
        Red,
        Rewind,
        Select,
        F3,
        Start,
        Stop,
        Up,
        Custom1,
        Custom2,
        Custom3,
        Custom4,
        Custom5,
        Custom6,
        Left,
        Middle,
        Right,
        Yellow,
        CentreLeft,
        CentreRed,
        CentreRight,
        Centre,
        New,
        Insert,
        Review,
        Command,
    }
}
