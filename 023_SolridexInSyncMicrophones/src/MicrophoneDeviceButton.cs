/*
 * Lists the physical buttons a microphone can have; ButtonConfiguration pairs one with the
 * function it sends, and IConfigurableMicrophone reports which ones a device supports.
 */
namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// A physical button of a microphone.
    /// </summary>
    public enum MicrophoneDeviceButton
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting or reordering one
        /// renumbers those after it.
        /// </summary>
        Rewind,
        FastForward,
        TabBackward,
        TabForward,
        ModeA,
        Select,
        ModeC,
        Dictate,
        Scan,
        Transcribe,
        ModeB,
        CustomLeft,
        CustomRight,
        Command,
        EOL,
        Function1,
        Function2,
        Function3,
        Function4,
        Function5,
        Function6,
        Function7,
        Function8,
        Index,
        Insert,
        Instruction,
        New,
        Play,
        Record,
        Review,
        Stop,
    }
}
