/*
 * Maps the email verification status codes 0 to 3 to their names and back. Two read-only
 * dictionaries are built from the same constants, so both directions stay consistent only while
 * every status is added to each.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.ServiceProxy
{
	public static class Email_Verification_Status
	{
		public const Int32 Unverified = 0;
		public const Int32 Send = 1;
		public const Int32 Pending = 2;
		public const Int32 Verified = 3;

		public const String UnverifiedString = "Unverified";
		public const String SendString = "Send";
		public const String PendingString = "Pending";
		public const String VerifiedString = "Verified";

		private static readonly Dictionary<Int32, String> _ValueToName = new Dictionary<Int32, String>
		{
			{ Unverified , UnverifiedString },
			{ Send , SendString },
			{ Pending , PendingString },
			{ Verified , VerifiedString },
		};

		public static readonly IReadOnlyDictionary<Int32, String> ValueToName = _ValueToName;

		private static readonly Dictionary<String, Int32> _NameToValue = new Dictionary<String, Int32>
		{
			{ UnverifiedString , Unverified },
			{ SendString , Send },
			{ PendingString , Pending },
			{ VerifiedString , Verified },
		};

		/// <summary>
		/// The keys use the default string comparer, so lookups are case-sensitive. "Verified"
		/// yields 3, while "verified" is not found.
		/// </summary>
		public static readonly IReadOnlyDictionary<String, Int32> NameToValue = _NameToValue;
	}
}
