/*
 * Two-value enum distinguishing internal from external relationships.
 */
namespace Solridex.OpenPackagingConventions
{
    public enum RelationshipMode
    {
        Internal,
        External
    }
}
