namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// A microphone that can carry a barcode scanner started by hand.
    /// </summary>
    public interface IManualBarcodeScannerMicrophone : IMicrophone
    {
    }
}
