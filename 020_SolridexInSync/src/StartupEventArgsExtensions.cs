/*
 * Builds a StartupOptions object from the process command-line arguments. Each argument is tried
 * first as a named startup switch, then as an absolute URI that is not a file URI, then as the
 * path of an existing file.
 */
using System;
using System.IO;
using System.Windows;
using Solridex.InSync;
using Solridex.InSync.Common;
namespace Solridex.InSync
{
    public static class StartupEventArgsExtensions
    {
        /// <summary>
        /// Converts the startupeventargs to a StartupArguments instance.  
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        /// <returns>StartupArguments.</returns>
        public static StartupOptions ToStartupOptions(this StartupEventArgs eventArgs)
        {
            var result = new StartupOptions();
            foreach (string arg in eventArgs.Args)
            {
                // Enum.TryParse is case-sensitive here and also accepts numeric strings, so an
                // argument such as "3" counts as a switch and is never tried as a URI or file. A
                // parsed value with no case in the switch changes nothing.
                if (Enum.TryParse<StartupArguments>(arg, out var commandLineArg))
                {
                    switch (commandLineArg)
                    {
                        case StartupArguments.RUNATSTARTUP:
                            result.RunAtStartup = true;
                            break;
                        case StartupArguments.REMOVERUNATSTARTUP:
                            result.RemoveRunAtStartup = true;
                            break;
                        case StartupArguments.ADMINRUNATSTARTUP:
                            result.RunAdminRunAtStartup = true;
                            break;
                        case StartupArguments.DISPLAYHOME:
                            result.DisplayHome = true;
                            break;
                        case StartupArguments.CHANGE_SERVER:
                            result.ChangeServer = true;
                            break;
                    }
                }
                else if (Uri.TryCreate(arg, UriKind.Absolute, out var absoluteURI) && !absoluteURI.IsFile)
                {
                     // When several arguments qualify, the last one wins, and the same holds for
                     // UploadFilePath.
                     result.AuthorizationResponseMessage = absoluteURI;
                }
                else if (File.Exists(arg))
                {
                    result.UploadFilePath = arg;
                }
            }
            // Arguments that pass none of the three checks are dropped without an error.
            return result;
        }
    }
}
