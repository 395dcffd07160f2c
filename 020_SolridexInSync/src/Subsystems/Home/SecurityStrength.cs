/*
 * Three ratings from Poor (0) to Strong (2), so a higher value means a stronger rating.
 */
namespace Solridex.InSync.Subsystems.Home
{
    public enum SecurityStrength : int { Poor = 0, Caution, Strong }
}
