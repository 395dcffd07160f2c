/*
 * TempFolder creates a uniquely named directory under the system temp path for one test, lets the
 * test place text files at relative paths in it, and deletes the whole tree on disposal.
 */
using System;
using System.IO;

namespace Solridex.InSync.Devices.Tests
{
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "devices_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name, string text = "audio")
        {
            var filePath = System.IO.Path.Combine(Path, name);
            // Parent directories are created first, so nested names such as
            // RECORDER/FOLDER_A/0001.DSS can be written in one call.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
            System.IO.File.WriteAllText(filePath, text);
            return filePath;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
