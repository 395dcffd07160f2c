/*
 * Carry a password and IV as byte arrays, with or without a salt. The unsalted holder is fixed
 * after construction, while the salted one has public setters and can be built from an unsalted
 * holder plus a new salt.
 */
namespace Solridex.InSync
{
    class EncryptionSinkWithoutSalt : IEncryptionSinkWithoutSalt
    {
        public byte[] IV { get; private set; }
        public byte[] Password { get; private set; }

        public EncryptionSinkWithoutSalt(byte[] Password, byte[] IV)
        {
            this.Password = Password;
            this.IV = IV;
        }
    }

    class EncryptionSink
    {
        public byte[] IV { get; set; }
        public byte[] Password { get; set; }
        public byte[] Salt { get; set; }

        public EncryptionSink(byte[] Password, byte[] IV, byte[] Salt)
        {
            this.Password = Password;
            this.IV = IV;
            this.Salt = Salt;
        }

        /// <summary>
        /// IV and password come from the given sink; only the salt is new.
        /// </summary>
        public EncryptionSink(IEncryptionSinkWithoutSalt sink, byte[] newSalt)
        {
            this.IV = sink.IV;
            this.Password = sink.Password;
            this.Salt = newSalt;
        }

    }
}
