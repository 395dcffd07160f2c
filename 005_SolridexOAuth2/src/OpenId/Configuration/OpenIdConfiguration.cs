/*
 * Plain holder for an OpenID provider's discovery metadata: issuer, endpoint URIs, supported-value
 * lists and one flag.
 */
using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.OpenId.Configuration
{
	public class OpenIdConfiguration
	{
		public string Issuer { get; set; }
		public Uri AuthorizationEndpoint { get; set; }
		public Uri TokenEndpoint { get; set; }
		public Uri UserInfoEndpoint { get; set; }
		public Uri MfaChallengeEndpoint { get; set; }
		public Uri JWKSUri { get; set; }
		/// <summary>
		/// OpenIdConfigurationSerializer neither reads nor writes this or any property below, so
		/// after deserializing they stay null and RequestUriParameterSupported stays false.
		/// </summary>
		public Uri RegistrationEndpoint { get; set; }
		public Uri RevocationEndpoint { get; set; }

		public List<string> ScopesSupported { get; set; }
		public List<string> ResponseTypesSupported { get; set; }
		public List<string> ResponseModesSupported { get; set; }
		public List<string> SubjectTypesSupported { get; set; }
		public List<string> IdTokenSigningAlgValuesSupported { get; set; }
		public List<string> TokenEndpointAuthMethodsSupported { get; set; }
		public List<string> ClaimsSupported { get; set; }
		public bool RequestUriParameterSupported { get; set; }
	}
}
