/*
 * Builds commands whose can-execute follows one to seven flows. A single flow feeds a FlowCommand
 * directly. For two or more, FlowFactory.Attacher boxes each flow's values, and
 * FlowFactory.JoinValues combines them into an object array that has a value only while every flow
 * has one. The FlowCommand keeps the latest array, and its action casts each element back by
 * position. Each arity has two overloads: one drops the command parameter, and the other passes it
 * ahead of the values.
 */
using System;
using System.Windows.Input;

namespace Solridex.DataFlow
{
	/// <summary>
	/// Commands that can execute while their flows all have a value, and that run with those
	/// values (and, in the second form, with the command parameter first).
	/// </summary>
	public static class CommandFactory
	{
		/// <summary>
		/// The lambda discards the command parameter, so the action sees only the flow's latest
		/// value; while the flow has none, CanExecute is false and Execute does nothing.
		/// </summary>
		public static ICommand Create<T0>(
			IFlow<T0> flow0,
			Action<T0> action)
		{
			return new FlowCommand<T0>(flow0, (parameter, value) => action(value));
		}

		public static ICommand Create<T0>(
			IFlow<T0> flow0,
			Action<object, T0> action)
		{
			// The parameter is whatever the command source hands to Execute, possibly null;
			// CanExecute ignores it, so it never affects whether the command can run.
			return new FlowCommand<T0>(flow0, (parameter, value) => action(parameter, value));
		}

		public static ICommand Create<T0, T1>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			Action<T0, T1> action)
		{
			// JoinValues attaches to both flows before its first update, so a new command is
			// executable at once only if both flows already hold values. For example, if flow0
			// holds 3 and flow1 holds none, CanExecute is false; filling flow1 with "x" sets the
			// array [3, "x"], raises CanExecuteChanged, and Execute then calls action(3, "x").
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1)),
				(parameter, values) => action((T0)values[0], (T1)values[1]));
		}

		public static ICommand Create<T0, T1>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			Action<object, T0, T1> action)
		{
			// Array positions follow the order of the Attacher arguments, so values[0] is always
			// flow0's value; reordering the arguments without reordering the casts would mismatch
			// the values or fail at the casts.
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1)),
				(parameter, values) => action(parameter, (T0)values[0], (T1)values[1]));
		}

		public static ICommand Create<T0, T1, T2>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			Action<T0, T1, T2> action)
		{
			// JoinValues hands out a cloned array on each change, so every update is a new value
			// even when the elements repeat. The command therefore always runs with the latest
			// values, while CanExecuteChanged is raised only when the array first appears and
			// whenever a flow loses its value.
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2)),
				(parameter, values) => action((T0)values[0], (T1)values[1], (T2)values[2]));
		}

		public static ICommand Create<T0, T1, T2>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			Action<object, T0, T1, T2> action)
		{
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2)),
				(parameter, values) => action(parameter, (T0)values[0], (T1)values[1], (T2)values[2]));
		}

		public static ICommand Create<T0, T1, T2, T3>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			Action<T0, T1, T2, T3> action)
		{
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3)),
				(parameter, values) => action((T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3]));
		}

		public static ICommand Create<T0, T1, T2, T3>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			Action<object, T0, T1, T2, T3> action)
		{
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3)),
				(parameter, values) => action(parameter, (T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3]));
		}

		public static ICommand Create<T0, T1, T2, T3, T4>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			IFlow<T4> flow4,
			Action<T0, T1, T2, T3, T4> action)
		{
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3), FlowFactory.Attacher(flow4)),
				(parameter, values) => action((T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3], (T4)values[4]));
		}

		/// <summary>
		/// Each cast unboxes or converts the very object Attacher stored from that flow, so its
		/// type always matches the flow's own type.
		/// </summary>
		public static ICommand Create<T0, T1, T2, T3, T4>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			IFlow<T4> flow4,
			Action<object, T0, T1, T2, T3, T4> action)
		{
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3), FlowFactory.Attacher(flow4)),
				(parameter, values) => action(parameter, (T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3], (T4)values[4]));
		}

		public static ICommand Create<T0, T1, T2, T3, T4, T5>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			IFlow<T4> flow4,
			IFlow<T5> flow5,
			Action<T0, T1, T2, T3, T4, T5> action)
		{
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3), FlowFactory.Attacher(flow4), FlowFactory.Attacher(flow5)),
				(parameter, values) => action((T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3], (T4)values[4], (T5)values[5]));
		}

		public static ICommand Create<T0, T1, T2, T3, T4, T5>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			IFlow<T4> flow4,
			IFlow<T5> flow5,
			Action<object, T0, T1, T2, T3, T4, T5> action)
		{
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3), FlowFactory.Attacher(flow4), FlowFactory.Attacher(flow5)),
				(parameter, values) => action(parameter, (T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3], (T4)values[4], (T5)values[5]));
		}

		public static ICommand Create<T0, T1, T2, T3, T4, T5, T6>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			IFlow<T4> flow4,
			IFlow<T5> flow5,
			IFlow<T6> flow6,
			Action<T0, T1, T2, T3, T4, T5, T6> action)
		{
			// When any of the seven flows loses its value, JoinValues nulls that slot and resets
			// the array. The command then stays non-executable until all seven flows hold values
			// again.
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3), FlowFactory.Attacher(flow4), FlowFactory.Attacher(flow5), FlowFactory.Attacher(flow6)),
				(parameter, values) => action((T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3], (T4)values[4], (T5)values[5], (T6)values[6]));
		}

		public static ICommand Create<T0, T1, T2, T3, T4, T5, T6>(
			IFlow<T0> flow0,
			IFlow<T1> flow1,
			IFlow<T2> flow2,
			IFlow<T3> flow3,
			IFlow<T4> flow4,
			IFlow<T5> flow5,
			IFlow<T6> flow6,
			Action<object, T0, T1, T2, T3, T4, T5, T6> action)
		{
			// Here too the parameter comes first, followed by the seven values in flow order.
			return new FlowCommand<object[]>(
				FlowFactory.JoinValues(FlowFactory.Attacher(flow0), FlowFactory.Attacher(flow1), FlowFactory.Attacher(flow2), FlowFactory.Attacher(flow3), FlowFactory.Attacher(flow4), FlowFactory.Attacher(flow5), FlowFactory.Attacher(flow6)),
				(parameter, values) => action(parameter, (T0)values[0], (T1)values[1], (T2)values[2], (T3)values[3], (T4)values[4], (T5)values[5], (T6)values[6]));
		}
	}
}
