using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Solridex.DataFlow
{
	/// <summary>
	/// Flows derived from one flow: its properties, and its values filtered or mapped.
	/// </summary>
	public static class FlowExtensions
	{
		/// <summary>
		/// onValue runs at once when the flow already has a value and again on every new value;
		/// onNoValue runs whenever the flow loses its value. Disposing the result detaches both.
		/// </summary>
		public static IDisposable Attach<T>(this IFlow<T> flow, Action<T> onValue, Action onNoValue)
		{
			return flow.Subscribe(onValue, onNoValue);
		}

		/// <summary>
		/// Follows one property of the flow's value, read again whenever the value raises
		/// PropertyChanged for that name (or for all properties). A null value gives no value.
		/// </summary>
		public static IFlow<TProperty> Property<T, TProperty>(this IFlow<T> flow, string name, Func<T, TProperty> selector)
		{
			var result = new Flow<TProperty>();
			T current = default(T);
			INotifyPropertyChanged notifier = null;
			PropertyChangedEventHandler handler = (sender, e) =>
			{
				if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
					result.Set(selector(current));
			};
			Action detach = () =>
			{
				if (notifier != null)
					notifier.PropertyChanged -= handler;
				notifier = null;
				current = default(T);
			};
			flow.Attach(
				value =>
				{
					detach();
					if (value == null)
					{
						result.Reset();
						return;
					}
					current = value;
					notifier = value as INotifyPropertyChanged;
					if (notifier != null)
						notifier.PropertyChanged += handler;
					result.Set(selector(value));
				},
				() =>
				{
					detach();
					result.Reset();
				});
			return result;
		}

		/// <summary>
		/// The property is named by the member the expression reads.
		/// </summary>
		public static IFlow<TProperty> Property<T, TProperty>(this IFlow<T> flow, Expression<Func<T, TProperty>> selector)
		{
			return flow.Property(GetMemberName(selector), selector.Compile());
		}

		/// <summary>
		/// The property while it is not null.
		/// </summary>
		public static IFlow<TProperty> PropertyNotNull<T, TProperty>(this IFlow<T> flow, string name, Func<T, TProperty> selector)
			where TProperty : class
		{
			return flow.Property(name, selector).NotNull();
		}

		/// <summary>
		/// The value of a nullable property while it has one.
		/// </summary>
		public static IFlow<TProperty> PropertyHasValue<T, TProperty>(this IFlow<T> flow, string name, Func<T, TProperty?> selector)
			where TProperty : struct
		{
			return flow.Property(name, selector).HasValue();
		}

		/// <summary>
		/// The property while it has the given value.
		/// </summary>
		public static IFlow<TProperty> PropertyHasValue<T, TProperty>(this IFlow<T> flow, string name, Func<T, TProperty?> selector, TProperty value)
			where TProperty : struct
		{
			return flow.Property(name, selector).HasValue(value);
		}

		public static IFlow<TProperty> PropertyHasValue<T, TProperty>(this IFlow<T> flow, Expression<Func<T, TProperty?>> selector, TProperty value)
			where TProperty : struct
		{
			return flow.Property(selector).HasValue(value);
		}

		/// <summary>
		/// The property while it equals the given value.
		/// </summary>
		public static IFlow<TProperty> PropertyEquals<T, TProperty>(this IFlow<T> flow, string name, Func<T, TProperty> selector, TProperty value)
		{
			return flow.Property(name, selector).Filter(i => EqualityComparer<TProperty>.Default.Equals(i, value));
		}

		public static IFlow<TProperty> PropertyEquals<T, TProperty>(this IFlow<T> flow, Expression<Func<T, TProperty>> selector, TProperty value)
		{
			return flow.Property(selector).Filter(i => EqualityComparer<TProperty>.Default.Equals(i, value));
		}

		/// <summary>
		/// The values that pass the predicate; any other value leaves the result without one.
		/// </summary>
		public static IFlow<T> Filter<T>(this IFlow<T> flow, Func<T, bool> predicate)
		{
			return Derive<T, T>(flow, (result, value) =>
			{
				if (predicate(value))
					result.Set(value);
				else
					result.Reset();
			});
		}

		public static IFlow<TResult> Select<T, TResult>(this IFlow<T> flow, Func<T, TResult> selector)
		{
			return Derive<T, TResult>(flow, (result, value) => result.Set(selector(value)));
		}

		public static IFlow<T> NotNull<T>(this IFlow<T> flow)
			where T : class
		{
			return flow.Filter(i => i != null);
		}

		public static IFlow<string> IsNotNullOrEmpty(this IFlow<string> flow)
		{
			return flow.Filter(i => !string.IsNullOrEmpty(i));
		}

		public static IFlow<T> HasValue<T>(this IFlow<T?> flow)
			where T : struct
		{
			return Derive<T?, T>(flow, (result, value) =>
			{
				if (value.HasValue)
					result.Set(value.Value);
				else
					result.Reset();
			});
		}

		/// <summary>
		/// The value while it equals the given one.
		/// </summary>
		public static IFlow<T> HasValue<T>(this IFlow<T?> flow, T value)
			where T : struct
		{
			return Derive<T?, T>(flow, (result, current) =>
			{
				if (current.HasValue && EqualityComparer<T>.Default.Equals(current.Value, value))
					result.Set(current.Value);
				else
					result.Reset();
			});
		}

		/// <summary>
		/// The collection again whenever items are added, removed, replaced or moved.
		/// </summary>
		public static IFlow<T> CollectionChanged<T>(this IFlow<T> flow)
			where T : INotifyCollectionChanged
		{
			var result = new Flow<T>();
			T current = default(T);
			NotifyCollectionChangedEventHandler handler = (sender, e) => result.Set(current, true);
			Action detach = () =>
			{
				if (current != null)
					current.CollectionChanged -= handler;
				current = default(T);
			};
			flow.Attach(
				value =>
				{
					detach();
					current = value;
					if (current != null)
						current.CollectionChanged += handler;
					result.Set(value, true);
				},
				() =>
				{
					detach();
					result.Reset();
				});
			return result;
		}

		/// <summary>
		/// Hands each item of the collection, as a flow of its own, to bind; an item that leaves
		/// the collection loses its value. The result follows the item that select picks.
		/// </summary>
		public static IFlow<TItem> ForEachItem<TCollection, TItem>(this IFlow<TCollection> flow, Action<IFlow<TItem>> bind, Func<TCollection, TItem> select)
			where TCollection : IEnumerable<TItem>
		{
			var itemFlows = new List<KeyValuePair<TItem, Flow<TItem>>>();
			Action<IEnumerable<TItem>> update = items =>
			{
				var remaining = items.ToList();
				foreach (var itemFlow in itemFlows.ToArray())
				{
					int index = remaining.FindIndex(i => EqualityComparer<TItem>.Default.Equals(i, itemFlow.Key));
					if (index >= 0)
					{
						remaining.RemoveAt(index);
						continue;
					}
					itemFlows.Remove(itemFlow);
					itemFlow.Value.Reset();
				}
				foreach (var item in remaining)
				{
					var itemFlow = new Flow<TItem>();
					itemFlows.Add(new KeyValuePair<TItem, Flow<TItem>>(item, itemFlow));
					itemFlow.Set(item);
					bind(itemFlow);
				}
			};
			flow.Attach(i => update(i ?? Enumerable.Empty<TItem>()), () => update(Enumerable.Empty<TItem>()));
			return flow.Select(select);
		}

		/// <summary>
		/// The selected items that pass the predicate, read again whenever the collection changes or
		/// an item raises PropertyChanged for the named property; no value while none passes.
		/// </summary>
		public static IFlow<IEnumerable<TResult>> CollectionPropertyFilter<TItem, TResult>(this IFlow<ObservableCollection<TItem>> flow, string name, Func<TItem, bool> predicate, Func<TItem, TResult> select)
		{
			var result = new Flow<IEnumerable<TResult>>();
			ObservableCollection<TItem> current = null;
			var notifiers = new List<INotifyPropertyChanged>();
			Action update = null;
			PropertyChangedEventHandler itemHandler = (sender, e) =>
			{
				if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
					update();
			};
			Action detachItems = () =>
			{
				foreach (var notifier in notifiers)
					notifier.PropertyChanged -= itemHandler;
				notifiers.Clear();
			};
			NotifyCollectionChangedEventHandler collectionHandler = (sender, e) => update();
			update = () =>
			{
				detachItems();
				if (current == null)
				{
					result.Reset();
					return;
				}
				notifiers.AddRange(current.OfType<INotifyPropertyChanged>());
				foreach (var notifier in notifiers)
					notifier.PropertyChanged += itemHandler;
				var selected = current.Where(predicate).Select(select).ToList();
				if (selected.Count > 0)
					result.Set(selected);
				else
					result.Reset();
			};
			Action<ObservableCollection<TItem>> follow = collection =>
			{
				if (current != null)
					current.CollectionChanged -= collectionHandler;
				current = collection;
				if (current != null)
					current.CollectionChanged += collectionHandler;
				update();
			};
			flow.Attach(follow, () => follow(null));
			return result;
		}

		private static IFlow<TResult> Derive<T, TResult>(IFlow<T> flow, Action<Flow<TResult>, T> onValue)
		{
			var result = new Flow<TResult>();
			flow.Attach(value => onValue(result, value), result.Reset);
			return result;
		}

		private static string GetMemberName(LambdaExpression selector)
		{
			var body = selector.Body;
			if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
				body = unary.Operand;
			if (body is MemberExpression member)
				return member.Member.Name;
			throw new ArgumentException("The expression must read a property", nameof(selector));
		}
	}
}
