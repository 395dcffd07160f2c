/*
 * Memberless type whose presence on a control marks a behavior as already set up.
 */
namespace Solridex.WpfPatterns.AttachedProperties.BehaviorData
{
    internal class EmptyBehaviorData
    {
    }
}
