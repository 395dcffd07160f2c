/*
 * Wraps a value with a status: the value constructor marks Success, while the status-only
 * constructor leaves Data at its default.
 */
namespace Solridex.InSync.ServiceProxy
{
	public class Container<T>
	{
		public readonly T Data;
		public readonly ContainerStatus Status;

		public Container(T data)
		{
			Data = data;
			Status = ContainerStatus.Success;
		}

		public Container(ContainerStatus status)
		{
			Status = status;
		}
	}

	public static class ContainerExtensions
	{
		public static Container<T> ToContainer<T>(this T data)
		{
			return new Container<T>(data);
		}
	}
}
