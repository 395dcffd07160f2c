/*
 * Reads, writes and deletes named values under one registry subkey in either the current-user or
 * the local-machine hive, with hive and path fixed at construction. Each public method opens its
 * own handle through OpenKey or CreateKey and disposes it before returning, so no handle is kept
 * between calls.
 */
using Microsoft.Win32;
namespace Solridex.InSync
{
    public class RegistryKey
    {
        public enum RegistryKeyType
        {
            CurrentUser,
            LocalMachine
        }

        public RegistryKeyType RegistryType { get; private set; }
        public string RegistryKeyPath { get; private set; }

        public RegistryKey(RegistryKeyType RegistryType, string RegistryKeyPath)
        {
            this.RegistryType = RegistryType;
            this.RegistryKeyPath = RegistryKeyPath;
        }

        /// <summary>
        /// Any RegistryType other than CurrentUser opens under LocalMachine. OpenSubKey gives null
        /// when the subkey does not exist, so each caller checks for null before use.
        /// </summary>
        Microsoft.Win32.RegistryKey OpenKey(bool fWriteable)
        {
            if (RegistryType == RegistryKeyType.CurrentUser)
            {
                return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryKeyPath, fWriteable);
            }
            else
            {
                return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKeyPath, fWriteable);
            }
        }

        /// <summary>
        /// Unlike OpenKey, CreateSubKey creates the subkey when it is missing and opens it
        /// writable, so SetValue works on a fresh machine.
        /// </summary>
        Microsoft.Win32.RegistryKey CreateKey()
        {
            if (RegistryType == RegistryKeyType.CurrentUser)
                return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
            else
                return Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryKeyPath);
        }

        public string GetValue(string name)
        {
            using (var rkey = OpenKey(false))
            {
                if (rkey != null)
                {
                    // A missing subkey or value yields null; any stored value that is not a string
                    // comes back as its ToString text.
                    object value = rkey.GetValue(name);
                    if (value != null)
                    {
                        return value.ToString();
                    }
                }
            }

            return null;

        }

        public void SetValue(string name, string value)
        {
            using (var rkey = CreateKey())
            {
                if (rkey != null)
                {
                    rkey.SetValue(name, value);
                }
            }
        }

        public void DeleteValue(string name)
        {
            using (var rkey = OpenKey(true))
            {
                if (rkey != null)
                {
                    // Passing false makes deleting an absent value a no-op instead of an
                    // exception.
                    rkey.DeleteValue(name, false);
                }
            }
        }


    }
}
