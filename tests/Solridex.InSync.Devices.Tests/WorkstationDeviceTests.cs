/*
 * Checks that a workstation device lists, opens, measures and deletes a dictation added from a
 * file path, and that other additions produce no dictation.
 */
using System.IO;
using System.Linq;
using Solridex.InSync.Devices.Workstation;
using Xunit;

namespace Solridex.InSync.Devices.Tests
{
    public class WorkstationDeviceTests
    {
        [Fact]
        public void AddedDictationIsListedReadAndDeleted()
        {
            using (var temp = new TempFolder())
            {
                var audio = temp.File("note.wav", "RIFF1234");
                var device = new InSyncWorkstationDevice("ws-1");

                // Of the three additions only the existing WAV file is listed; the text file and
                // the missing path leave no dictation, as Single below requires.
                device.AddDictation(audio);
                device.AddDictation(temp.File("notes.txt"));
                device.AddDictation(Path.Combine(temp.Path, "missing.wav"));

                var folder = device.RootFolder.Folders.Single();
                // The dictation is grouped under a folder named after the file's directory.
                Assert.Equal(temp.Path, folder.Name);
                var dictation = folder.Dictations.Single();
                Assert.Equal("note.wav", dictation.Name);
                Assert.Equal("AUDIO/X-WAV", dictation.MediaType);
                Assert.True(device.HasDictations);

                using (var reader = new StreamReader(device.GetDictationFile(dictation)))
                {
                    Assert.Equal("RIFF1234", reader.ReadToEnd());
                }
                // The size is the byte length of the eight-character file contents.
                Assert.Equal(8, device.GetDictationSize(dictation));

                device.DeleteDictation(dictation);
                // Deleting the dictation also removes its file from disk.
                Assert.False(File.Exists(audio));
            }
        }
    }
}
