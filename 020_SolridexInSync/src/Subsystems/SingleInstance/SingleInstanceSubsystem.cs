/*
 * Decides whether this process is the first instance and gives all instances a shared
 * memory-mapped list of file names, guarded by a named mutex. Initialize sets the role from
 * whether the named mutex was newly created: the first instance creates the mapping and later
 * instances open it. AddUploadFile appends one name, and GetUploadfiles returns every stored name
 * and then zeroes the area. Names are stored back to back in BinaryWriter's length-prefixed string
 * format.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;


namespace Solridex.InSync.Subsystems.SingleInstance
{
    class SingleInstanceSubsystem
    {
        #region Fields

        TraceSource traceSource;

        /// <summary>
        /// The backing store for the shared name list. The first instance creates it and the other
        /// instances open it.
        /// </summary>
        MemoryMappedFile sharedMemory;
        /// <summary>
        /// A named mutex shared by all instances and held around each read or write of the shared
        /// memory.
        /// </summary>
        Mutex sharedMutex;

        /// <summary>
        /// The whole list of names, including their length prefixes, must fit in this many bytes.
        /// </summary>
        const int memorySize = 1048576;    // 1MB


        #endregion

        #region Constructors

        public SingleInstanceSubsystem()
        {
            traceSource = new TraceSource(GetType().FullName);

        }

        #endregion

        #region Helpers

        #endregion

        #region Properties

        public bool IsPrimaryApplication { get; private set; }

        #endregion


        #region Startup / Shutdown

        public void Initialize(string sharedMutexName, string sharedMemoryFilename)
        {
            traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(Initialize));

            try
            {
                // The constructor grants initial ownership only when it creates the mutex. The out
                // flag therefore marks the first instance, which holds the mutex until its mapping
                // exists.
                sharedMutex = new Mutex(true, sharedMutexName, out bool isPrimaryApplication);
                IsPrimaryApplication = isPrimaryApplication;

                if (IsPrimaryApplication)
                {
                    sharedMemory = MemoryMappedFile.CreateNew(sharedMemoryFilename, memorySize, MemoryMappedFileAccess.ReadWrite);
                    // Releasing the mutex here lets list operations in any instance take it.
                    sharedMutex.ReleaseMutex();
                }
                else
                {
                    // Opening throws when no mapping of that name exists, and the catch below
                    // traces the exception and rethrows it.
                    sharedMemory = MemoryMappedFile.OpenExisting(sharedMemoryFilename, MemoryMappedFileRights.ReadWrite);
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None, "An error occurred while initializing the SingleInstance subsystem: {0}", e);
                throw;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None, nameof(Initialize));
            }
        }

        /// <summary>
        /// Both fields are set only by a successful Initialize.
        /// </summary>
        public void Dispose()
        {
            sharedMemory.Dispose();
            sharedMutex.Dispose();
        }

        #endregion

        #region Shared Memory

        /// <summary>
        /// Because this is an iterator, the mutex is taken only when enumeration starts, and the
        /// memory is cleared only if enumeration runs to the end; the mutex is released when
        /// enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<string> GetUploadfiles()
        {
            // WaitOne has no timeout, so enumeration blocks until the mutex is free.
            sharedMutex.WaitOne();
            try
            {
                using (var stream = sharedMemory.CreateViewStream())
                using (var reader = new BinaryReader(stream))
                {
                    // Reading runs to the end of the view; the zero bytes the clearing below leaves
                    // after the last name read as empty names. The end is checked on the stream, as
                    // PeekChar decodes the length prefix of a long name as text and can throw.
                    while (stream.Position < stream.Length)
                    {
                        // ReadString reads a 7-bit encoded length and then that many UTF-8 bytes.
                        var fileName = reader.ReadString();
                        if (String.IsNullOrEmpty(fileName)) { continue; }

                        yield return fileName;
                    }
                }

                using (var stream = sharedMemory.CreateViewStream())
                using (var writer = new BinaryWriter(stream))
                {
                    // Zeroes the whole view, so the next reader sees only empty names.
                    var emptyBuffer = new byte[stream.Length];
                    writer.Write(emptyBuffer, 0, (int)stream.Length);
                }
            }
            finally
            {
                sharedMutex.ReleaseMutex();
            }
        }

        public void AddUploadFile(string fileName)
        {
            sharedMutex.WaitOne();
            try
            {
                // Existing names are collected first and then rewritten from the start, so the new
                // name lands right after the last one. For a view holding "a" as the bytes 01 61,
                // adding "bc" writes 01 61 02 62 63.
                List<string> fileNames = new List<string>();
                using (var stream = sharedMemory.CreateViewStream())
                using (var reader = new BinaryReader(stream))
                {
                    while (stream.Position < stream.Length)
                    {
                        var existingfileName = reader.ReadString();
                        if (String.IsNullOrEmpty(existingfileName)) { continue; }

                        fileNames.Add(existingfileName);
                    }
                }

                using (var stream = sharedMemory.CreateViewStream())
                using (var writer = new BinaryWriter(stream))
                {
                    foreach (var existingfileName in fileNames)
                    {
                        writer.Write(existingfileName);
                    }
                    // The new name always goes last, and a name already in the list is appended
                    // again.
                    writer.Write(fileName);
                }
            }
            finally
            {
                sharedMutex.ReleaseMutex();
            }
        }

        #endregion
    }
}
