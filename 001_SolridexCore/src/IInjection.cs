namespace Solridex.Core
{
    /// <summary>
    /// Maps an A to a B.
    /// </summary>
    public interface IInjection<A, B>
    {
        B Apply(A value);
    }

    /// <summary>
    /// An injection that can also be undone; TryReverse returns false when the B is not the image
    /// of any A.
    /// </summary>
    public interface IReversibleInjection<A, B> : IInjection<A, B>
    {
        bool TryReverse(B value, out A result);
    }
}
