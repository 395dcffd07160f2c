/*
 * Round-trips remembered login credentials. ModelFactory.Create turns the view model into a stored
 * model through a CryptoProvider, and ViewModelFactory.Create turns it back with the same
 * provider. The tests check that the stored fields differ from the plain text and that reading
 * back restores them. A login that remembers only the user name comes back with no password or
 * refresh token.
 */
using System;
using System.Net;
using Solridex.Encryption;
using Solridex.InSync.ViewModels;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// A remembered login as App keeps it: ModelFactory encrypts the credentials with the
	/// authentication CryptoProvider App creates, and ViewModelFactory reads them back at start.
	/// </summary>
	public class SubsystemsLoginTests
	{
		/// <summary>
		/// One provider instance serves both directions, because the round trip needs the same keys
		/// on both sides.
		/// </summary>
		private readonly CryptoProvider authenticationEncryption = new CryptoProvider(new byte[16], new byte[16], new byte[16], true);

		[Fact]
		public void RememberedLoginIsStoredEncryptedAndReadBack()
		{
			var credentials = new LoginCredentialsViewModel
			{
				UserId = new Uri("urn:user:1"),
				ClientName = "Clinic",
				UserName = "jdoe",
				Password = new NetworkCredential(string.Empty, "s3cret").SecurePassword,
				RefreshToken = "refresh-1",
				RememberUserName = true,
				RememberPassword = true
			};

			var login = ModelFactory.Create(credentials, authenticationEncryption);

			// Every stored field must differ from its plain value. The password is compared after
			// NetworkCredential turns the SecureString back into a string.
			Assert.NotEqual("Clinic", login.ClientName);
			Assert.NotEqual("jdoe", login.UserName);
			Assert.NotEqual("s3cret", new NetworkCredential(string.Empty, login.Password).Password);
			Assert.NotEqual("refresh-1", login.RefreshToken);

			var restored = ViewModelFactory.Create(login, authenticationEncryption);
			Assert.Equal("Clinic", restored.ClientName);
			Assert.Equal("jdoe", restored.UserName);
			Assert.Equal("s3cret", new NetworkCredential(string.Empty, restored.Password).Password);
			Assert.Equal("refresh-1", restored.RefreshToken);
			Assert.True(restored.RememberPassword);
			// DisplayName joins the user name and the client name with a slash.
			Assert.Equal("jdoe/Clinic", restored.DisplayName);
		}

		[Fact]
		public void UserNameOnlyLoginKeepsNoPasswordOrToken()
		{
			var credentials = new LoginCredentialsViewModel { ClientName = "Clinic", UserName = "jdoe", Password = new NetworkCredential(string.Empty, string.Empty).SecurePassword, RememberUserName = true };

			var restored = ViewModelFactory.Create(ModelFactory.Create(credentials, authenticationEncryption), authenticationEncryption);

			Assert.Equal("jdoe", restored.UserName);
			// An empty password and an unset refresh token both come back as null rather than as
			// empty values.
			Assert.Null(restored.Password);
			Assert.Null(restored.RefreshToken);
		}
	}
}
