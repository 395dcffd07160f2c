/*
 * Root object of a key set; its one property maps to "keys".
 */
using System.Collections.Generic;

namespace Solridex.OAuth2.Jwk
{
	public class JwkDataList
	{
		public List<JwkData> Keys { get; set; }
	}
}
