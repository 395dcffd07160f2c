/*
 * Computes SHA-1 checksums of byte arrays. Each call picks an implementation: the crypto service
 * provider when the constructor flag asks for it and a one-time probe shows it can be created,
 * otherwise the managed SHA-1 class. The probe result is cached per instance, and an all-zero
 * digest is rejected.
 */
namespace Solridex.InSync.Common
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Security.Cryptography;

    public class HashFactory
    {
        private TraceSource traceSource;

        public readonly bool UseFIPSHash;

        /// <summary>
        /// Null until the first read of IsFIPSHashSupported; after that it holds the probe result
        /// for the life of the instance.
        /// </summary>
        private bool? mIsFIPSHashSupported;

        public HashFactory(bool useFIPSHash)
        {
            this.traceSource = new TraceSource(this.GetType().FullName);

            this.UseFIPSHash = useFIPSHash;
        }

        public bool IsFIPSHashSupported
        {
            get
            {
                this.traceSource.TraceEvent(TraceEventType.Start, 0, "IsFIPSHashSupported");
                try
                {
                    if (!this.mIsFIPSHashSupported.HasValue)
                    {
                        // Set to false before the probe so that a throwing constructor leaves a
                        // cached false rather than null, and the probe never runs again.
                        this.mIsFIPSHashSupported = false;

                        try
                        {
                            var sha = new SHA1CryptoServiceProvider();
                            this.mIsFIPSHashSupported = true;
                        }
                        catch
                        {
                            this.traceSource.TraceEvent(TraceEventType.Information, 0, "FIPS Hash not supported.");
                        }
                    }
                }
                finally
                {
                    this.traceSource.TraceEvent(TraceEventType.Stop, 0);
                }

                return this.mIsFIPSHashSupported.Value;
            }
        }

        private SHA1 GetChecksumProvider()
        {
            SHA1 hash;

            // Short-circuit: when the flag is off, the probe is never run.
            if (this.UseFIPSHash && this.IsFIPSHashSupported)
            {
                hash = new SHA1CryptoServiceProvider();
            }
            else
            {
                hash = new SHA1Managed();
            }

            return hash;
        }

        public byte[] GetCheckSum(byte[] fileBytes)
        {
            var checksum = this.GetChecksumProvider().ComputeHash(fileBytes);

            // A digest of all zero bytes throws rather than being returned, so callers never
            // receive it.
            if (checksum.Any(i => i != 0))
            {
                return checksum;
            }
            else
            {
                throw new InvalidOperationException("Empty checksum");
            }
        }
    }
}
