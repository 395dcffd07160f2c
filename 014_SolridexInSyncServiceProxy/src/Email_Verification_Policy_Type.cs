/*
 * Maps the email verification policy codes to their names and back. Two read-only dictionaries are
 * built from the same constants. A new policy needs a constant, a name and an entry in both
 * dictionaries to round-trip.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.ServiceProxy
{
	public static class Email_Verification_Policy_Type
	{
		public const Int32 None = 0;
		public const Int32 Prompt = 1;


		public const String NoneString = "None";
		public const String PromptString = "Prompt";

		private static readonly Dictionary<Int32, String> _ValueToName = new Dictionary<Int32, String>
		{
			{ None , NoneString },
			{ Prompt , PromptString },
		};

		/// <summary>
		/// Reading an unknown code through the indexer throws KeyNotFoundException; TryGetValue
		/// avoids that.
		/// </summary>
		public static readonly IReadOnlyDictionary<Int32, String> ValueToName = _ValueToName;

		private static readonly Dictionary<String, Int32> _NameToValue = new Dictionary<String, Int32>
		{
			{ NoneString , None },
			{ PromptString , Prompt },
		};

		public static readonly IReadOnlyDictionary<String, Int32> NameToValue = _NameToValue;
	}
}
