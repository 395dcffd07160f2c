/*
 * Writes every trace message to a log file under the user's application data folder, flushing
 * after each write. Construction rotates the previous logs: the old backup becomes the second
 * backup, and the old trace.log becomes the backup, before a fresh trace.log is opened. If that
 * file cannot be opened, time-stamped names are tried instead. A background task then deletes
 * time-stamped logs older than the LogRetentionDays attribute.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using System.Threading;
using System.Threading.Tasks;
using Solridex.Veracode.Cleansers;

namespace Solridex.InSync
{
    public class InSyncTraceListener : TraceListener
    {
        /// <summary>
        /// Must match the date part of both time-stamped file name formats below, because PurgeLogs
        /// parses file names with it.
        /// </summary>
        private const string TRACE_DATE_FORMAT = "yyMMdd_HHmmss";
        private const string LOG_EXT = ".log";
        private const string TRACE_FILENAME = "trace.log";
        private const string TRACE_BACKUP_FILENAME = "trace_backup.log";
        private const string TRACE_BACKUP_BACKUP_FILENAME = "trace_backup_backup.log";

        private const string TRACE_DATE_FILENAME_FORMAT = "trace_{0:yyMMdd_HHmmss}.log";
        private const string TRACE_DATE_GUID_FILENAME_FORMAT = "trace_{0:yyMMdd_HHmmss}_{1}.log";

        private const string LOG_RETENTION_DAYS_NAME = "LogRetentionDays";

        /// <summary>
        /// Opened once in CreateLogFile and used by every write; Close closes it.
        /// </summary>
        private TextWriter textWriter;

        public string TraceDirectory { get; private set; }
        public string CurrentTraceFilePath { get; private set; }
        public string BackupTraceFilePath { get; private set; }
        public string BackupBackupTraceFilePath { get; private set; }

        public InSyncTraceListener()
            : base()
        {
            CreateLogFile();
        }

        public InSyncTraceListener(string name)
            : base(name)
        {
            CreateLogFile();
        }

        protected override string[] GetSupportedAttributes()
        {
            // Declares LogRetentionDays as the configuration attribute this listener accepts,
            // which the purge task reads from Attributes.
            return new string[] { LOG_RETENTION_DAYS_NAME };
        }

        private void CreateLogFile()
        {
            TraceDirectory = FilePathCleanser.AssertNuanceSafe(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Solridex\InSync 5"));

            Directory.CreateDirectory(TraceDirectory);

            string traceFilePath = Path.Combine(TraceDirectory, TRACE_FILENAME);
            string traceBackupPath = Path.Combine(TraceDirectory, TRACE_BACKUP_FILENAME);
            string traceBackupBackupPath = Path.Combine(TraceDirectory, TRACE_BACKUP_BACKUP_FILENAME);
            string traceDateFilePath = Path.Combine(TraceDirectory, String.Format(TRACE_DATE_FILENAME_FORMAT, DateTime.Now));
            string traceDateGuidFilePath = Path.Combine(TraceDirectory, String.Format(TRACE_DATE_GUID_FILENAME_FORMAT, DateTime.Now, Guid.NewGuid().ToString()));

            try
            {
                // Copies run from oldest to newest, so the backup is saved before the current
                // trace.log overwrites it. Each copy failure is swallowed, so rotation cannot stop
                // the listener from starting.
                if (File.Exists(traceBackupPath))
                {
                    File.Copy(traceBackupPath, traceBackupBackupPath, true);
                    BackupBackupTraceFilePath = traceBackupBackupPath;
                }
            }
            catch { }

            try
            {
                if (File.Exists(traceFilePath))
                {
                    File.Copy(traceFilePath, traceBackupPath, true);
                    BackupTraceFilePath = traceBackupPath;
                }
            }
            catch { }

            try
            {
                // CurrentTraceFilePath is set before each attempt, so it ends up naming the file
                // that was opened. The order of attempts is trace.log, then trace_<date>.log, then
                // trace_<date>_<guid>.log, and an exception from the last attempt escapes the
                // constructor.
                CurrentTraceFilePath = traceFilePath;
                textWriter = new StreamWriter(traceFilePath);
            }
            catch
            {
                try
                {
                    CurrentTraceFilePath = traceDateFilePath;
                    textWriter = new StreamWriter(traceDateFilePath);
                }
                catch
                {

                    CurrentTraceFilePath = traceDateGuidFilePath;
                    textWriter = new StreamWriter(traceDateGuidFilePath);
                }
            }

            // Runs on the thread pool so purging does not delay construction. A missing or
            // non-numeric attribute skips the purge, and any exception is dropped.
            Task.Run(() => { try { int retentionDays; if (!Attributes.ContainsKey(LOG_RETENTION_DAYS_NAME)) { return; } if (!int.TryParse(Attributes[LOG_RETENTION_DAYS_NAME], out retentionDays)) { return; } this.PurgeLogs(retentionDays); } catch { } });
        }

        public override void Write(string message)
        {
            textWriter.Write(message);
            // Flushing after each write keeps the file current if the process ends without Close,
            // at the cost of one flush per message.
            textWriter.Flush();
        }

        public override void WriteLine(string message)
        {
            textWriter.WriteLine(message);
            textWriter.Flush();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            // Each event line holds a millisecond timestamp, the managed thread id, the source and
            // the event type, separated by " - ". The overloads that take a message add it after a
            // colon.
            textWriter.WriteLine("{0:yyyy/MM/dd HH:mm:ss.fff} - {1} - {2} - {3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, source, eventType);
            textWriter.Flush();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            textWriter.WriteLine("{0:yyyy/MM/dd HH:mm:ss.fff} - {1} - {2} - {3}: {4}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, source, eventType, message);
            textWriter.Flush();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // The arguments are expanded with String.Format, so a format string whose placeholders
            // do not match args throws FormatException here.
            textWriter.WriteLine("{0:yyyy/MM/dd HH:mm:ss.fff} - {1} - {2} - {3}: {4}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, source, eventType, String.Format(format, args));
            textWriter.Flush();
        }

        public override void Close()
        {
            textWriter.Close();
            base.Close();
        }

        public override void Flush()
        {
            textWriter.Flush();
            base.Flush();
        }

        private void PurgeLogs(int retentionDays)
        {
            // Only .log files in the trace folder are considered, and a file is deleted only when
            // every check below passes.
            foreach (var file in Directory.GetFiles(TraceDirectory, "*" + LOG_EXT))
            {
                var fileName = Path.GetFileNameWithoutExtension(file);
                try
                {
                    // Names are split on underscores. trace.log gives one segment and trace_backup
                    // gives two, so both are kept; trace_backup_backup gives three, but
                    // "backup_backup" is not a date, so it is kept too. Only
                    // trace_<yyMMdd>_<HHmmss>, with an optional GUID as a fourth segment, can be
                    // removed, and GUID text uses hyphens, so it stays one segment.
                    var segments = fileName.Split('_');
                    switch (segments.Length)
                    {
                        case 3:
                        case 4:
                            if (!String.Equals(segments[0], "trace", StringComparison.CurrentCultureIgnoreCase))
                                continue;

                            DateTime segmentDate;
                            if (!DateTime.TryParseExact(segments[1] + "_" + segments[2], TRACE_DATE_FORMAT, CultureInfo.CurrentUICulture, DateTimeStyles.None, out segmentDate))
                                continue;                            
                            // Example: with 7 retention days, a file stamped 10 days ago gives a
                            // date 3 days in the past, which is not later than now, so the file is
                            // deleted. A file stamped 5 days ago is kept.
                            if (segmentDate.AddDays(retentionDays) > DateTime.Now)
                                continue;

                            Guid segmentGuid;
                            if (segments.Length == 4 && !Guid.TryParse(segments[3], out segmentGuid))
                                continue;
                            break;

                        default:
                            continue;
                    }

                    // A file that cannot be deleted, such as one still open, is passed over by the
                    // empty catch, and the loop goes on.
                    File.Delete(file);
                }
                catch { }
            }
        }
    }
}
