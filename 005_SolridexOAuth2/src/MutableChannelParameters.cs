using System.Collections.Generic;

namespace Solridex.OAuth2
{
	/// <summary>
	/// Channel parameters that can be added to. A request built from an instance keeps that
	/// instance, so later inserts still reach the request.
	/// </summary>
	public class MutableChannelParameters : ChannelParameters
	{
		public MutableChannelParameters()
		{
		}

		public MutableChannelParameters(ChannelParameters source)
		{
			foreach (var parameter in source)
			{
				InsertAll(parameter.Key, parameter.Value);
			}
		}

		/// <summary>
		/// Adds the value after any values the name already has.
		/// </summary>
		public void Insert(string key, string value)
		{
			if (!parameters.TryGetValue(key, out var values))
			{
				values = new List<string>();
				parameters.Add(key, values);
			}
			values.Add(value);
		}

		public void InsertAll(string key, IEnumerable<string> values)
		{
			if (!parameters.TryGetValue(key, out var existing))
			{
				existing = new List<string>();
				parameters.Add(key, existing);
			}
			existing.AddRange(values);
		}

		/// <summary>
		/// Adds the name with its value only when the name is not there yet.
		/// </summary>
		public bool TryInsertUniqueKey(string key, string value)
		{
			if (parameters.ContainsKey(key))
			{
				return false;
			}
			parameters.Add(key, new List<string> { value });
			return true;
		}
	}
}
