using Solridex.Encryption;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync.Subsystems.Authentication
{
    /// <summary>
    /// Connects the subsystem to the host, which provides the UI prompts, encryption and failure
    /// callbacks.
    /// </summary>
    public interface IAuthenticationSubsystemSink
    {
        string ApplicationVersion { get; }

        /// <summary>
        /// The encryption used to encrypt and decrypt data that is stored in
        /// a variable resource.
        /// </summary>
        CryptoProvider AuthenticationEncryption { get; }

        /// <summary>
        /// The encryption used to encrypt data that is uploaded to the server.
        /// The server will be responsible for decrypting the data. The app will not have the
        /// ability to decrypt the data nor should it.
        /// </summary>
        IEncryptionSinkWithoutSalt DeviceUploadEncryptionSink { get; }

        void OnInitializationFailed();
        void OnSessionTimeoutFailed();

        /// <summary>
        /// Shows the login prompt. A null result means the user cancelled.
        /// </summary>
        Task<UserSessionViewModel> OnManualLoginAsync(LoginViewModel loginViewModel,
            CancellationToken cancellationToken);

        Task<bool> OnChangePasswordAsync(ChangePasswordViewModel changePasswordViewModel,
            CancellationToken cancellationToken);

        void OnChangePasswordFailed();
        void OnAuthenticationStarted();
        void OnAuthenticationSucceeded();
        void OnAuthenticationCancelled();
        void OnAuthenticationFailed();
        void OnDeauthenticationFailed();
        void OnLoadUserInformationFailed();
        void OnUserSettingsPasswordSaveFailed();
        void OnSaveUserInformationFailed();

        void OnException(Exception ex);
    }
}
