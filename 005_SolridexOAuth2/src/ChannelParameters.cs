using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Solridex.OAuth2
{
	/// <summary>
	/// The parameters of a query or form: each name holds one or more values, in the order they
	/// were added.
	/// </summary>
	public class ChannelParameters : IReadOnlyDictionary<string, IReadOnlyList<string>>
	{
		public static readonly ChannelParameters Empty = new ChannelParameters();

		protected readonly Dictionary<string, List<string>> parameters = new Dictionary<string, List<string>>();

		public int Count => parameters.Count;

		public IEnumerable<string> Keys => parameters.Keys;

		public IEnumerable<IReadOnlyList<string>> Values => parameters.Values;

		public IReadOnlyList<string> this[string key] => parameters[key];

		public bool ContainsKey(string key) => parameters.ContainsKey(key);

		public bool TryGetValue(string key, out IReadOnlyList<string> value)
		{
			var found = parameters.TryGetValue(key, out var values);
			value = values;
			return found;
		}

		public IEnumerator<KeyValuePair<string, IReadOnlyList<string>>> GetEnumerator()
		{
			return parameters.Select(i => new KeyValuePair<string, IReadOnlyList<string>>(i.Key, i.Value)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// One pair per value, so a name with two values gives two pairs.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> Flatten()
		{
			return parameters.SelectMany(i => i.Value.Select(value => new KeyValuePair<string, string>(i.Key, value)));
		}

		/// <summary>
		/// Sets each mapped parameter on the target through its mapper. A mapped name must have
		/// exactly one value, and a mapper that throws marks its parameter invalid; names without a
		/// mapper go into unmappedParameters. Returns the invalid names with the reason.
		/// </summary>
		public Dictionary<string, string> TryMapSingleValuesToTarget<T>(
			T target,
			IReadOnlyDictionary<string, Action<T, string>> mappers,
			MutableChannelParameters unmappedParameters)
		{
			var invalidParameters = new Dictionary<string, string>();

			foreach (var parameter in parameters)
			{
				if (!mappers.TryGetValue(parameter.Key, out var map))
				{
					unmappedParameters.InsertAll(parameter.Key, parameter.Value);
				}
				else if (parameter.Value.Count != 1)
				{
					invalidParameters.Add(parameter.Key, "Multiple values");
				}
				else
				{
					try
					{
						map(target, parameter.Value[0]);
					}
					catch (Exception exc)
					{
						invalidParameters.Add(parameter.Key, exc.Message);
					}
				}
			}

			return invalidParameters;
		}

		/// <summary>
		/// From name and values pairs, such as a parsed query.
		/// </summary>
		public static ChannelParameters Convert<TValues>(
			IEnumerable<KeyValuePair<string, TValues>> source,
			Func<TValues, IEnumerable<string>> getValues)
		{
			var result = new MutableChannelParameters();
			foreach (var item in source)
			{
				result.InsertAll(item.Key, getValues(item.Value));
			}
			return result;
		}

		/// <summary>
		/// From items that each give a name and its values.
		/// </summary>
		public static ChannelParameters Convert<T>(
			IEnumerable<T> source,
			Func<T, (string, IEnumerable<string>)> getParameter)
		{
			var result = new MutableChannelParameters();
			foreach (var item in source)
			{
				var (key, values) = getParameter(item);
				result.InsertAll(key, values);
			}
			return result;
		}

		/// <summary>
		/// From a collection that lists its names and gives the values of each, such as a form.
		/// </summary>
		public static ChannelParameters Convert<T>(
			T source,
			Func<T, IEnumerable<string>> getKeys,
			Func<T, string, IEnumerable<string>> getValues)
		{
			var result = new MutableChannelParameters();
			foreach (var key in getKeys(source))
			{
				result.InsertAll(key, getValues(source, key));
			}
			return result;
		}
	}
}
