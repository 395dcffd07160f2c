/*
 * A recording method enum with one member, read by EnumSerializer.
 */
namespace Solridex.ShadowSync.Model
{
	public enum RecordingMethod
	{
		Append
	}
}
