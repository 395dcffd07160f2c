using System;
using System.Linq;

namespace Solridex.DataFlow
{
	/// <summary>
	/// Flows made from several flows.
	/// </summary>
	public static class FlowFactory
	{
		/// <summary>
		/// Has a value while both flows have one, and follows each of them.
		/// </summary>
		public static IFlow<Tuple<T0, T1>> Join<T0, T1>(IFlow<T0> flow0, IFlow<T1> flow1)
		{
			return JoinValues(Attacher(flow0), Attacher(flow1))
				.Select(i => Tuple.Create((T0)i[0], (T1)i[1]));
		}

		public static IFlow<Tuple<T0, T1, T2>> Join<T0, T1, T2>(IFlow<T0> flow0, IFlow<T1> flow1, IFlow<T2> flow2)
		{
			return JoinValues(Attacher(flow0), Attacher(flow1), Attacher(flow2))
				.Select(i => Tuple.Create((T0)i[0], (T1)i[1], (T2)i[2]));
		}

		/// <summary>
		/// True while any of the flows that have a value is true; no value while none has one.
		/// </summary>
		public static IFlow<bool> AnyTrue(params IFlow<bool>[] flows)
		{
			var result = new Flow<bool>();
			var hasValues = new bool[flows.Length];
			var values = new bool[flows.Length];
			Action update = () =>
			{
				if (hasValues.Any(i => i))
					result.Set(Enumerable.Range(0, flows.Length).Any(i => hasValues[i] && values[i]));
				else
					result.Reset();
			};
			for (int i = 0; i < flows.Length; i++)
			{
				int index = i;
				flows[index].Attach(
					value =>
					{
						hasValues[index] = true;
						values[index] = value;
						update();
					},
					() =>
					{
						hasValues[index] = false;
						update();
					});
			}
			return result;
		}

		internal static Func<Action<object>, Action, IDisposable> Attacher<T>(IFlow<T> flow)
		{
			return (onValue, onNoValue) => flow.Attach(i => onValue(i), onNoValue);
		}

		/// <summary>
		/// The values of all flows, in order, while every one of them has a value.
		/// </summary>
		internal static IFlow<object[]> JoinValues(params Func<Action<object>, Action, IDisposable>[] attachers)
		{
			var result = new Flow<object[]>();
			var hasValues = new bool[attachers.Length];
			var values = new object[attachers.Length];
			bool attached = false;
			Action update = () =>
			{
				if (!attached)
					return;
				if (hasValues.All(i => i))
					result.Set((object[])values.Clone());
				else
					result.Reset();
			};
			for (int i = 0; i < attachers.Length; i++)
			{
				int index = i;
				attachers[index](
					value =>
					{
						hasValues[index] = true;
						values[index] = value;
						update();
					},
					() =>
					{
						hasValues[index] = false;
						values[index] = null;
						update();
					});
			}
			attached = true;
			update();
			return result;
		}
	}
}
