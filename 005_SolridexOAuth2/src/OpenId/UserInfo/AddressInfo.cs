namespace Solridex.OAuth2.OpenId.UserInfo
{
	/// <summary>
	/// The address claim of the UserInfo response.
	/// </summary>
	public class AddressInfo
	{
		public string Formatted { get; set; }
		public string StreetAddress { get; set; }
		public string Locality { get; set; }
		public string Region { get; set; }
		public string PostalCode { get; set; }
		public string Country { get; set; }
	}
}
