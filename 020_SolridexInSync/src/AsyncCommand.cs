/*
 * Builds ICommand instances from one to seven IFlow sources plus a Task-returning delegate, in
 * every case by handing CommandFactory a synchronous Action that starts the delegate without the
 * caller waiting for it. Each such Action is an async lambda that awaits one of two private
 * CreateCommandActionAsync helpers: the first simply awaits the delegate, and the second runs it
 * through OperationSubsystem.ExecuteAsync with a fixed Operation. Both helpers trap and trace
 * every exception, so nothing escapes the command. The overloads come in four families: plain flow
 * values, flow values preceded by an object argument, and each of those again with an Operation
 * appended. TRACE is defined here because TraceSource.TraceEvent is marked Conditional("TRACE"),
 * so without the symbol every logging call below would be removed at compile time.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

using Solridex.DataFlow;

namespace Solridex.InSync
{
    /// <summary>
    /// Static factory whose only state is the shared trace source. The overloads differ only in
    /// arity and in which helper wraps the delegate, so a change to one pattern normally has to be
    /// repeated across all matching overloads.
    /// </summary>
    public static class AsyncCommand
    {
        /// <summary>
        /// One TraceSource is shared by all commands built here and is named after the full type
        /// name, so its switch and listeners can be configured under that name. Every event below
        /// is written at Information level with event id 0, including real errors.
        /// </summary>
        private static TraceSource traceSource = new TraceSource(typeof(AsyncCommand).FullName);
        /// <summary>
        /// Runs the delegate and turns any failure into a trace entry, so the returned Task always
        /// completes successfully. This matters because the Actions built below are async void
        /// lambdas. An exception leaving them would not return to the command invoker but would be
        /// rethrown on the captured synchronization context.
        /// </summary>
        private static async Task CreateCommandActionAsync(Func<Task> func)
        {
            try
            {
                // Because the invocation sits inside the try, a delegate that throws before
                // returning its Task is caught as well. A delegate that returns null makes the
                // await throw NullReferenceException, which the general handler logs.
                await func.Invoke();
            }
            catch (OperationCanceledException)
            {
                // Cancellation, including TaskCanceledException, is treated as an ordinary outcome
                // and logged without detail. This handler must stay above catch (Exception), since
                // C# rejects a more specific catch placed after a general one.
                traceSource.TraceEvent(TraceEventType.Information, 0, $"{nameof(CreateCommandActionAsync)} Operation Cancelled");
            }
            catch (Exception e)
            {
                // Any other failure is logged with its full ToString text (type, message and
                // stack) and then dropped. The command gives no other sign that the work failed.
                traceSource.TraceEvent(TraceEventType.Information, 0, $"Error in {nameof(CreateCommandActionAsync)}: {e}");
            }
        }

        /// <summary>
        /// Single-flow plain variant: CommandFactory receives flow0 and an Action&lt;T0&gt;, and it
        /// decides how flow values reach the action and when the command runs. Each run starts func
        /// and returns to the caller at func's first incomplete await. Nothing in this class stops
        /// a second run from starting before the previous Task finishes.
        /// </summary>
        public static ICommand Create<T0>(IFlow<T0> flow0, Func<T0, Task> func)
        {
            // An async lambda converted to Action<T0> is async void, so CommandFactory cannot
            // observe when the work completes or whether it failed.
            Action<T0> action = async (T0 t0) =>
            {
                // The lambda closes over this run's t0 and builds a fresh parameterless delegate,
                // adapting the typed func to the Func<Task> shape the helper accepts.
                await CreateCommandActionAsync(() => func(t0));
            };

            // The returned ICommand is whatever CommandFactory builds; this method adds only the
            // exception-trapping wrapper around func.
            return CommandFactory.Create(flow0, action);
        }

        /// <summary>
        /// Two-flow form of the same pattern. The flows are passed to CommandFactory in the same
        /// order as func's parameters, and values are forwarded positionally with no reordering.
        /// </summary>
        public static ICommand Create<T0, T1>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            Func<T0, T1, Task> func)
        {
            Action<T0, T1> action =
                async (T0 t0, T1 t1) =>
            {
                // t0 and t1 are captured per run and passed to func unchanged.
                await CreateCommandActionAsync(() => func(t0, t1));
            };

            return CommandFactory.Create(flow0, flow1, action);
        }

        /// <summary>
        /// Three-flow form of the same pattern.
        /// </summary>
        public static ICommand Create<T0, T1, T2>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            Func<T0, T1, T2, Task> func)
        {
            Action<T0, T1, T2> action =
                async (T0 t0, T1 t1, T2 t2) =>
                {
                    // Whether func throws synchronously or through its Task, the exception ends in
                    // the helper's trace and never reaches the caller.
                    await CreateCommandActionAsync(() => func(t0, t1, t2));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                action);
        }

        /// <summary>
        /// Four-flow form; as in the other overloads, swapping two flows of the same type would
        /// silently swap func's arguments.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            Func<T0, T1, T2, T3, Task> func)
        {
            Action<T0, T1, T2, T3> action =

                async (T0 t0, T1 t1, T2 t2, T3 t3) =>
            {
                // Each run builds its own closure, so overlapping runs do not share argument
                // values.
                await CreateCommandActionAsync(() => func(t0, t1, t2, t3));
            };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                action);
        }

        /// <summary>
        /// Five-flow form of the same pattern.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            Func<T0, T1, T2, T3, T4, Task> func)
        {

            Action<T0, T1, T2, T3, T4> action =
                async (T0 t0, T1 t1, T2 t2, T3 t3, T4 t4) =>
                {
                    // Same adapter shape: five captured values and a parameterless delegate for
                    // the helper.
                    await CreateCommandActionAsync(() => func(t0, t1, t2, t3, t4));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                action);
        }

        /// <summary>
        /// Six-flow form of the same pattern.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            Func<T0, T1, T2, T3, T4, T5, Task> func)
        {
            Action<T0, T1, T2, T3, T4, T5> action =
                async (T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5) =>
                {
                    // Same wrapper: six captured values forwarded in declaration order.
                    await CreateCommandActionAsync(() => func(t0, t1, t2, t3, t4, t5));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                action);
        }

        /// <summary>
        /// Seven-flow form, the largest arity offered here; no overload in this class accepts more
        /// than seven flows.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5, T6>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            IFlow<T6> flow6,
            Func<T0, T1, T2, T3, T4, T5, T6, Task> func)
        {
            Action<T0, T1, T2, T3, T4, T5, T6> action =
                async (T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6) =>
                {
                    // Same wrapper: seven captured values forwarded in declaration order.
                    await CreateCommandActionAsync(() => func(t0, t1, t2, t3, t4, t5, t6));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                flow6,
                action);
        }

        /// <summary>
        /// Object-first family: the Action given to CommandFactory takes an object before the flow
        /// values, and CommandFactory supplies it. That object is forwarded to func unchanged; this
        /// class neither inspects it nor checks it for null.
        /// </summary>
        public static ICommand Create<T0>(IFlow<T0> flow0, Func<object, T0, Task> func)
        {
            Action<object, T0> action = async (object obj, T0 t0) =>
            {
                // obj is captured together with t0 for this run only, so each execution passes its
                // own object to func.
                await CreateCommandActionAsync(() => func(obj, t0));
            };

            // This uses the same flow count as the plain single-flow overload. C# picks the
            // CommandFactory.Create overload from the delegate type, here Action<object, T0>
            // rather than Action<T0>.
            return CommandFactory.Create(flow0, action);
        }

        /// <summary>
        /// Two-flow object-first form, with obj ahead of the flow values.
        /// </summary>
        public static ICommand Create<T0, T1>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            Func<object, T0, T1, Task> func)
        {

            Action<object, T0, T1> action =
                async (object obj, T0 t0, T1 t1) =>
                {
                    // The parameter order is obj, then the flow values, matching func's signature.
                    await CreateCommandActionAsync(() => func(obj, t0, t1));
                };

            return CommandFactory.Create(flow0, flow1, action);
        }

        /// <summary>
        /// Three-flow object-first form.
        /// </summary>
        public static ICommand Create<T0, T1, T2>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            Func<object, T0, T1, T2, Task> func)
        {
            Action<object, T0, T1, T2> action =
                async (object obj, T0 t0, T1 t1, T2 t2) =>
                {
                    await CreateCommandActionAsync(() => func(obj, t0, t1, t2));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                action);
        }

        /// <summary>
        /// Four-flow object-first form.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            Func<object, T0, T1, T2, T3, Task> func)
        {
            Action<object, T0, T1, T2, T3> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3) =>
                {
                    await CreateCommandActionAsync(() => func(obj, t0, t1, t2, t3));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                action);
        }

        /// <summary>
        /// Five-flow object-first form.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            Func<object, T0, T1, T2, T3, T4, Task> func)
        {

            Action<object, T0, T1, T2, T3, T4> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3, T4 t4) =>
                {
                    await CreateCommandActionAsync(() => func(obj, t0, t1, t2, t3, t4));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                action);
        }

        /// <summary>
        /// Six-flow object-first form.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            Func<object, T0, T1, T2, T3, T4, T5, Task> func)
        {
            Action<object, T0, T1, T2, T3, T4, T5> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5) =>
                {
                    await CreateCommandActionAsync(() => func(obj, t0, t1, t2, t3, t4, t5));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                action);
        }

        /// <summary>
        /// Seven-flow object-first form, again the largest arity offered.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5, T6>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            IFlow<T6> flow6,
            Func<object, T0, T1, T2, T3, T4, T5, T6, Task> func)
        {
            Action<object, T0, T1, T2, T3, T4, T5, T6> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6) =>
                {
                    // obj and all seven values are captured per run and handed to func in order.
                    await CreateCommandActionAsync(() => func(obj, t0, t1, t2, t3, t4, t5, t6));
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                flow6,
                action);
        }

        /// <summary>
        /// Operation-aware helper: passes func to operationSubsystem.ExecuteAsync together with the
        /// Operation fixed at Create time and awaits the result. The op value that func later
        /// receives comes from ExecuteAsync. As with the plain helper, the returned Task completes
        /// normally whatever happens.
        /// </summary>
        private static async Task CreateCommandActionAsync(Func<Subsystems.Operation.Operation, Task> func, Subsystems.Operation.Operation operation, Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            try
            {
                // If operationSubsystem is null, the failure surfaces here as a
                // NullReferenceException on every run. The last handler logs it, so nothing fails
                // when the command is created.
                await operationSubsystem.ExecuteAsync(operation, func);
            }
            catch (Subsystems.Operation.OperationTransitionException)
            {
                // OperationTransitionException gets its own short message without the exception
                // text. The general handler below therefore logs only failures that are neither of
                // this type nor cancellation.
                traceSource.TraceEvent(TraceEventType.Information, 0, $"{nameof(CreateCommandActionAsync)} Operation failed");
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged the same way as in the plain helper.
                traceSource.TraceEvent(TraceEventType.Information, 0, $"{nameof(CreateCommandActionAsync)} Operation Cancelled");
            }
            catch (Exception e)
            {
                // Everything else is logged with full text and then swallowed.
                traceSource.TraceEvent(TraceEventType.Information, 0, $"Error in {nameof(CreateCommandActionAsync)}: {e}");
            }
        }

        /// <summary>
        /// Operation family: like the plain overloads, but operation and operationSubsystem are
        /// captured when the command is created. Every execution of this command reuses the same
        /// Operation object and the same subsystem instance.
        /// </summary>
        public static ICommand Create<T0>(IFlow<T0> flow0, Func<T0, Subsystems.Operation.Operation, Task> func, Subsystems.Operation.Operation operation, Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<T0> action = async (T0 t0) =>
            {
                // The adapter appends op after the flow values. This gives the subsystem the
                // Func<Operation, Task> shape it expects while func still receives t0 first.
                await CreateCommandActionAsync((op) => func(t0, op), operation, operationSubsystem);
            };

            // Only flow0 and the action reach CommandFactory; the operation and subsystem live
            // solely inside the closure.
            return CommandFactory.Create(flow0, action);
        }

        /// <summary>
        /// Two-flow Operation form; op is always func's last parameter.
        /// </summary>
        public static ICommand Create<T0, T1>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            Func<T0, T1, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<T0, T1> action =
                async (T0 t0, T1 t1) =>
                {
                    // A new adapter delegate is built on every run, wrapping this run's t0 and t1.
                    await CreateCommandActionAsync((op) => func(t0, t1, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(flow0, flow1, action);
        }

        /// <summary>
        /// Three-flow Operation form.
        /// </summary>
        public static ICommand Create<T0, T1, T2>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            Func<T0, T1, T2, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<T0, T1, T2> action =
                async (T0 t0, T1 t1, T2 t2) =>
                {
                    await CreateCommandActionAsync((op) => func(t0, t1, t2, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                action);
        }

        /// <summary>
        /// Four-flow Operation form.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            Func<T0, T1, T2, T3, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<T0, T1, T2, T3> action =

                async (T0 t0, T1 t1, T2 t2, T3 t3) =>
                {
                    await CreateCommandActionAsync((op) => func(t0, t1, t2, t3, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                action);
        }

        /// <summary>
        /// Five-flow Operation form.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            Func<T0, T1, T2, T3, T4, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {

            Action<T0, T1, T2, T3, T4> action =
                async (T0 t0, T1 t1, T2 t2, T3 t3, T4 t4) =>
                {
                    await CreateCommandActionAsync((op) => func(t0, t1, t2, t3, t4, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                action);
        }

        /// <summary>
        /// Six-flow Operation form.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            Func<T0, T1, T2, T3, T4, T5, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<T0, T1, T2, T3, T4, T5> action =
                async (T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5) =>
                {
                    await CreateCommandActionAsync((op) => func(t0, t1, t2, t3, t4, t5, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                action);
        }

        /// <summary>
        /// Seven-flow Operation form.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5, T6>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            IFlow<T6> flow6,
            Func<T0, T1, T2, T3, T4, T5, T6, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<T0, T1, T2, T3, T4, T5, T6> action =
                async (T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6) =>
                {
                    // All seven values come first, then op as supplied by ExecuteAsync.
                    await CreateCommandActionAsync((op) => func(t0, t1, t2, t3, t4, t5, t6, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                flow6,
                action);
        }

        /// <summary>
        /// Combines both extras: obj first, then the flow values, then op last, matching func's
        /// parameter order. The operation and subsystem are fixed for the command's lifetime.
        /// </summary>
        public static ICommand Create<T0>(IFlow<T0> flow0, Func<object, T0, Subsystems.Operation.Operation, Task> func, Subsystems.Operation.Operation operation, Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<object, T0> action = async (object obj, T0 t0) =>
            {
                // obj and t0 are captured per run, while op is left for ExecuteAsync to supply.
                await CreateCommandActionAsync((op) => func(obj, t0, op), operation, operationSubsystem);
            };

            return CommandFactory.Create(flow0, action);
        }

        /// <summary>
        /// Two-flow form combining obj and Operation.
        /// </summary>
        public static ICommand Create<T0, T1>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            Func<object, T0, T1, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {

            Action<object, T0, T1> action =
                async (object obj, T0 t0, T1 t1) =>
                {
                    // The argument order is obj, t0, t1, op.
                    await CreateCommandActionAsync((op) => func(obj, t0, t1, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(flow0, flow1, action);
        }

        /// <summary>
        /// Three-flow form combining obj and Operation.
        /// </summary>
        public static ICommand Create<T0, T1, T2>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            Func<object, T0, T1, T2, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<object, T0, T1, T2> action =
                async (object obj, T0 t0, T1 t1, T2 t2) =>
                {
                    await CreateCommandActionAsync((op) => func(obj, t0, t1, t2, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                action);
        }

        /// <summary>
        /// Four-flow form combining obj and Operation.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            Func<object, T0, T1, T2, T3, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<object, T0, T1, T2, T3> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3) =>
                {
                    await CreateCommandActionAsync((op) => func(obj, t0, t1, t2, t3, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                action);
        }

        /// <summary>
        /// Five-flow form combining obj and Operation.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            Func<object, T0, T1, T2, T3, T4, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {

            Action<object, T0, T1, T2, T3, T4> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3, T4 t4) =>
                {
                    await CreateCommandActionAsync((op) => func(obj, t0, t1, t2, t3, t4, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                action);
        }

        /// <summary>
        /// Six-flow form combining obj and Operation.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            Func<object, T0, T1, T2, T3, T4, T5, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<object, T0, T1, T2, T3, T4, T5> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5) =>
                {
                    await CreateCommandActionAsync((op) => func(obj, t0, t1, t2, t3, t4, t5, op), operation, operationSubsystem);
                };

            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                action);
        }

        /// <summary>
        /// Seven-flow form combining obj and Operation, the largest overload in this class.
        /// </summary>
        public static ICommand Create<T0, T1, T2, T3, T4, T5, T6>(
            IFlow<T0> flow0,
            IFlow<T1> flow1,
            IFlow<T2> flow2,
            IFlow<T3> flow3,
            IFlow<T4> flow4,
            IFlow<T5> flow5,
            IFlow<T6> flow6,
            Func<object, T0, T1, T2, T3, T4, T5, T6, Subsystems.Operation.Operation, Task> func,
            Subsystems.Operation.Operation operation, 
            Subsystems.Operation.OperationSubsystem operationSubsystem)
        {
            Action<object, T0, T1, T2, T3, T4, T5, T6> action =
                async (object obj, T0 t0, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6) =>
                {
                    // obj, the seven flow values and op are passed to func in declaration order.
                    await CreateCommandActionAsync((op) => func(obj, t0, t1, t2, t3, t4, t5, t6, op), operation, operationSubsystem);
                };

            // The delegate type Action<object, T0, …, T6> selects the matching CommandFactory
            // overload.
            return CommandFactory.Create(
                flow0,
                flow1,
                flow2,
                flow3,
                flow4,
                flow5,
                flow6,
                action);
        }
    }
}
