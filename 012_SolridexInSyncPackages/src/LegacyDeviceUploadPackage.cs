/*
 * Reads and writes the metadata and audio of a device upload kept in a System.IO.Packaging
 * package. Plain-text parts with fixed names hold the scalar values, an XML part holds the
 * dictation info, and an uncompressed part holds the audio. Three endpoint addresses are stored as
 * external package relationships with fixed ids. Each property setter first deletes the existing
 * part or relationship, then writes a new one only for a non-null value, so assigning null clears
 * the entry. Getters return null when the entry is absent, and the boolean and URI getters also
 * return null when the stored text does not parse.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.Core.XmlSerializers;
using Solridex.ShadowSync.Model;
using Solridex.ShadowSync.Model.Serializers;

using Package = System.IO.Packaging.Package;

namespace Solridex.InSync.Packages
{
  [Obsolete("Replaced by ZipArchive format.")]
  public class LegacyDeviceUploadPackage : InSyncPackage, IDisposable
  {
    /// <summary>
    /// Records that Dispose has run at least once.
    /// </summary>
    private bool disposed;

    public LegacyDeviceUploadPackage()
      : base()
    {
      Initialize();
    }
    protected override void Dispose(bool disposing)
    {
      if (!disposed)
      {
        disposed = true;
      }
      // base.Dispose runs on every call, whether or not this flag was already set.
      base.Dispose(disposing);
    }

    /// <summary>
    /// Each endpoint pairs two values: a fixed relationship id, which the properties below use to
    /// find, delete and recreate the relationship, and the relationship type recorded when it is
    /// created.
    /// </summary>
    private static readonly string DictationFileEndpointId = "DictationFileEndpoint";
    private static readonly string DictationFileEndpointRelationship = "http://solridex.com/DictationFileEndpoint";
    private static readonly string TranscriptionEndpointId = "TranscriptionEndpoint";
    private static readonly string TranscriptionEndpointRelationship = "http://solridex.com/TranscriptionEndpoint";
    private static readonly string DictationEndpointId = "DictationEndpoint";
    private static readonly string DictationEndpointRelationship = "http://solridex.com/DictationEndpoint";

    /// <summary>
    /// Part names at the package root, each holding a single value.
    /// </summary>
    private static readonly Uri DeviceIdentifierUri = new Uri("/DeviceIdentifier", UriKind.Relative);
    private static readonly Uri DictationPartUri = new Uri("/Dictation", UriKind.Relative);
    private static readonly Uri DateSentPartUri = new Uri("/DateSent", UriKind.Relative);
    private static readonly Uri DictationInfoPartUri = new Uri("/DictationInfo", UriKind.Relative);
    /// <summary>
    /// Getter and setter both use this exact part name, so changing its spelling would stop
    /// existing packages from being read.
    /// </summary>
    private static readonly Uri ReceiptCodePartUri = new Uri("/RecieptCode", UriKind.Relative);
    private static readonly Uri IsInternalRecordingPartUri = new Uri("/IsInternalRecording", UriKind.Relative);
    private static readonly Uri IsPacsPartUri = new Uri("/IsPacs", UriKind.Relative);
    private static readonly Uri PacsAccessionNumbersPartUri = new Uri("/PacsAccessionNumbers", UriKind.Relative);
    private static readonly Uri PatientUriUri = new Uri("/PatientUri", UriKind.Relative);

    public string ReceiptCode
    {
      get
      {
        // Reads the whole part as text. StreamReader detects a byte order mark and otherwise
        // decodes UTF-8, which matches what the setter's StreamWriter produces.
        if (package.PartExists(LegacyDeviceUploadPackage.ReceiptCodePartUri))
        {
          using (Stream stream = package.GetPart(LegacyDeviceUploadPackage.ReceiptCodePartUri).GetStream())
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              return streamReader.ReadToEnd();
            }
          }
        }
        return null;
      }
      set
      {
        // The old part must go first because CreatePart throws when a part with the same URI
        // already exists.
        if (package.PartExists(LegacyDeviceUploadPackage.ReceiptCodePartUri))
        {
          package.DeletePart(LegacyDeviceUploadPackage.ReceiptCodePartUri);
        }

        // A null value leaves the part deleted, so the getter returns null afterwards.
        if (value != null)
        {
          using (Stream stream = package.CreatePart(LegacyDeviceUploadPackage.ReceiptCodePartUri, "text/plain", CompressionOption.Normal).GetStream(FileMode.Create, FileAccess.Write))
          {
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
              streamWriter.Write(value);
            }
          }
        }
      }
    }
    public DateTimeOffset? DateSent
    {
      get
      {
        if (package.PartExists(LegacyDeviceUploadPackage.DateSentPartUri))
        {
          using (Stream stream = package.GetPart(LegacyDeviceUploadPackage.DateSentPartUri).GetStream())
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              string input = streamReader.ReadToEnd();
              // An empty part is treated as no date rather than being passed to the RFC 3339
              // parser.
              if (string.IsNullOrEmpty(input))
              {
                return null;
              }
              return RFC3339Serializer.ParseDateTimeOffset(input);
            }
          }
        }
        // A missing part also yields no date.
        return new DateTimeOffset?();
      }
      set
      {
        if (package.PartExists(LegacyDeviceUploadPackage.DateSentPartUri))
        {
          package.DeletePart(LegacyDeviceUploadPackage.DateSentPartUri);
        }

        // Only a value with a date recreates the part; null leaves it deleted.
        if (value.HasValue)
        {
          using (Stream stream = package.CreatePart(LegacyDeviceUploadPackage.DateSentPartUri, "text/plain", CompressionOption.Normal).GetStream(FileMode.Create, FileAccess.Write))
          {
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
              if (value.HasValue)
              {
                DateTimeOffset dateSent = value.Value;
                // Written in RFC 3339 form, the same format the getter parses.
                streamWriter.Write(RFC3339Serializer.GetString(dateSent));
              }
            }
          }
        }
      }
    }
    

    public async Task<DictationInfo> GetDictationInfoAsync()
    {
      // Returns null when no dictation info part exists.
      if (package.PartExists(LegacyDeviceUploadPackage.DictationInfoPartUri))
      {
        PackagePart dictationInfoPart = package.GetPart(LegacyDeviceUploadPackage.DictationInfoPartUri);
        using (Stream dictationInfoPartStream = dictationInfoPart.GetStream())
        {
          using (XmlReader xmlReader = XmlReader.Create(dictationInfoPartStream, new XmlReaderSettings() { Async = true }))
          {
            IXmlSerializer<DictationInfo> serializer = new XmlModelObjectSerializer();
            // Moves past the XML declaration and whitespace so the serializer starts on the root
            // element.
            xmlReader.MoveToContent();
            return await serializer.DeserializeAsync(xmlReader);
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Replaces the dictation info part; a null value leaves the package without one.
    /// </summary>
    public async Task SetDictationInfoAsync(DictationInfo value)
    {
      if (package.PartExists(LegacyDeviceUploadPackage.DictationInfoPartUri))
        package.DeletePart(LegacyDeviceUploadPackage.DictationInfoPartUri);
      if (value != null)
      {
        // The part is created with a text/xml content type and normal compression.
        var dictationInfoPart = package.CreatePart(LegacyDeviceUploadPackage.DictationInfoPartUri, "text/xml", CompressionOption.Normal);

        using (Stream dictationInfoPartStream = dictationInfoPart.GetStream(FileMode.Create, FileAccess.Write))
        {
          using (XmlWriter xmlWriter = XmlWriter.Create(dictationInfoPartStream, new XmlWriterSettings() { Async = true }))
          {
            IXmlSerializer<DictationInfo> serializer = new XmlModelObjectSerializer();
            // The root element is opened here, in the ShadowSync namespace, before the writer is
            // handed to the serializer.
            xmlWriter.WriteStartElement("DictationInfo", "http://solridex.com/ShadowSync");
            await serializer.SerializeAsync(value, xmlWriter);
          }
        }
      }
      else
      {
        if (package.PartExists(LegacyDeviceUploadPackage.DictationInfoPartUri))
          package.DeletePart(LegacyDeviceUploadPackage.DictationInfoPartUri);
      }
    }
    public Uri DictationFileUri
    {
      get
      {
        // Returns the stored target as a URI, or null when no relationship has this id.
        return this.package.RelationshipExists(LegacyDeviceUploadPackage.DictationFileEndpointId) ? package.GetRelationship(LegacyDeviceUploadPackage.DictationFileEndpointId).TargetUri : null;
      }
      set
      {
        // Deleting first keeps one relationship per id; a later assignment replaces the target
        // instead of adding a second entry.
        if (package.RelationshipExists(LegacyDeviceUploadPackage.DictationFileEndpointId))
          package.DeleteRelationship(LegacyDeviceUploadPackage.DictationFileEndpointId);
        if (value == null)
          return;
        package.CreateRelationship(value, TargetMode.External, LegacyDeviceUploadPackage.DictationFileEndpointRelationship, LegacyDeviceUploadPackage.DictationFileEndpointId);
      }
    }

    public Uri TranscriptionUri
    {
      get
      {
        return this.package.RelationshipExists(LegacyDeviceUploadPackage.TranscriptionEndpointId) ? package.GetRelationship(LegacyDeviceUploadPackage.TranscriptionEndpointId).TargetUri : null;
      }
      set
      {
        // Same replace-or-clear pattern as DictationFileUri, keyed by the transcription id.
        if (package.RelationshipExists(LegacyDeviceUploadPackage.TranscriptionEndpointId))
          package.DeleteRelationship(LegacyDeviceUploadPackage.TranscriptionEndpointId);
        if (value == null)
          return;
        package.CreateRelationship(value, TargetMode.External, LegacyDeviceUploadPackage.TranscriptionEndpointRelationship, LegacyDeviceUploadPackage.TranscriptionEndpointId);
      }
    }

    public Uri DictationUri
    {
      get
      {
        return this.package.RelationshipExists(LegacyDeviceUploadPackage.DictationEndpointId) ? package.GetRelationship(LegacyDeviceUploadPackage.DictationEndpointId).TargetUri : null;
      }
      set
      {
        // Same replace-or-clear pattern, keyed by the dictation id.
        if (package.RelationshipExists(LegacyDeviceUploadPackage.DictationEndpointId))
        {
          package.DeleteRelationship(LegacyDeviceUploadPackage.DictationEndpointId);
        }
        if (value == null)
        {
          return;
        }
        package.CreateRelationship(value, TargetMode.External, LegacyDeviceUploadPackage.DictationEndpointRelationship, LegacyDeviceUploadPackage.DictationEndpointId);
      }
    }

    public string DeviceIdentifier
    {
      get
      {
        if (package.PartExists(LegacyDeviceUploadPackage.DeviceIdentifierUri))
        {
          // Opened read-only, so reading does not change the part.
          using (Stream stream = package.GetPart(LegacyDeviceUploadPackage.DeviceIdentifierUri).GetStream(FileMode.Open, FileAccess.Read))
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              return streamReader.ReadToEnd();
            }
          }
        }
        return null;
      }
      set
      {
        if (package.PartExists(LegacyDeviceUploadPackage.DeviceIdentifierUri))
        {
          package.DeletePart(LegacyDeviceUploadPackage.DeviceIdentifierUri);
        }
        if (value != null)
        {
          // Unlike the receipt code and date parts, this part uses CreatePart's default
          // compression.
          using (Stream stream = package.CreatePart(LegacyDeviceUploadPackage.DeviceIdentifierUri, "text/plain").GetStream(FileMode.Create, FileAccess.Write))
          {
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
              streamWriter.Write(value);
            }
          }
        }
      }
    }

    public Uri PatientUri
    {
      get
      {
        if (package.PartExists(LegacyDeviceUploadPackage.PatientUriUri))
        {
          using (Stream stream = package.GetPart(LegacyDeviceUploadPackage.PatientUriUri).GetStream(FileMode.Open, FileAccess.Read))
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              string uriString = streamReader.ReadToEnd();
              Uri uri;
              // Only absolute URIs are accepted; relative or malformed text reads back as null.
              if (Uri.TryCreate(uriString, UriKind.Absolute, out uri))
              {
                return uri;
              }
              return null;
            }
          }
        }
        return null;
      }
      set
      {
        if (package.PartExists(LegacyDeviceUploadPackage.PatientUriUri))
        {
          package.DeletePart(LegacyDeviceUploadPackage.PatientUriUri);
        }
        if (value != null)
        {
          using (Stream stream = package.CreatePart(LegacyDeviceUploadPackage.PatientUriUri, "text/plain").GetStream(FileMode.Create, FileAccess.Write))
          {
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
              // Write(object) writes the URI's ToString form, which the getter parses back as
              // absolute.
              streamWriter.Write(value);
            }
          }
        }
      }
    }

    public bool? IsInternalRecording
    {
      get
      {
        if (package.PartExists(LegacyDeviceUploadPackage.IsInternalRecordingPartUri))
        {
          using (Stream stream = package.GetPart(LegacyDeviceUploadPackage.IsInternalRecordingPartUri).GetStream(FileMode.Open, FileAccess.Read))
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              bool value;
              // bool.TryParse ignores case, so the "True" or "False" the setter writes parses
              // back; any other text gives null.
              if (bool.TryParse(streamReader.ReadToEnd(), out value))
              {
                return value;
              }
              return null;
            }
          }
        }
        return null;
      }
      set
      {
        if (package.PartExists(LegacyDeviceUploadPackage.IsInternalRecordingPartUri))
        {
          package.DeletePart(LegacyDeviceUploadPackage.IsInternalRecordingPartUri);
        }
        if (value.HasValue)
        {
          using (Stream stream = package.CreatePart(LegacyDeviceUploadPackage.IsInternalRecordingPartUri, "text/plain").GetStream(FileMode.Create, FileAccess.Write))
          {
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
              // The nullable value is written through its boxed bool, so true becomes the text
              // "True".
              streamWriter.Write(value);
            }
          }
        }
      }
    }

    public bool? IsPacs
    {
      get
      {
        if (package.PartExists(LegacyDeviceUploadPackage.IsPacsPartUri))
        {
          using (Stream stream = package.GetPart(LegacyDeviceUploadPackage.IsPacsPartUri).GetStream(FileMode.Open, FileAccess.Read))
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              bool value;
              // Parses the same way as IsInternalRecording: "True" or "False" in any case,
              // otherwise null.
              if (bool.TryParse(streamReader.ReadToEnd(), out value))
              {
                return value;
              }
              return null;
            }
          }
        }
        return null;
      }
      set
      {
        if (package.PartExists(LegacyDeviceUploadPackage.IsPacsPartUri))
        {
          package.DeletePart(LegacyDeviceUploadPackage.IsPacsPartUri);
        }
        if (value.HasValue)
        {
          using (Stream stream = package.CreatePart(LegacyDeviceUploadPackage.IsPacsPartUri, "text/plain").GetStream(FileMode.Create, FileAccess.Write))
          {
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
              streamWriter.Write(value);
            }
          }
        }
      }
    }

    /// <summary>
    /// The text is stored and returned verbatim; it is not split into separate numbers here.
    /// </summary>
    public string PacsAccessionNumbers
    {
      get
      {
        if (package.PartExists(LegacyDeviceUploadPackage.PacsAccessionNumbersPartUri))
        {
          using (Stream stream = package.GetPart(LegacyDeviceUploadPackage.PacsAccessionNumbersPartUri).GetStream(FileMode.Open, FileAccess.Read))
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              return streamReader.ReadToEnd();
            }
          }
        }
        return null;
      }
      set
      {
        if (package.PartExists(LegacyDeviceUploadPackage.PacsAccessionNumbersPartUri))
        {
          package.DeletePart(LegacyDeviceUploadPackage.PacsAccessionNumbersPartUri);
        }
        if (value != null)
        {
          using (Stream stream = package.CreatePart(LegacyDeviceUploadPackage.PacsAccessionNumbersPartUri, "text/plain").GetStream(FileMode.Create, FileAccess.Write))
          {
            using (StreamWriter streamWriter = new StreamWriter(stream))
            {
              streamWriter.Write(value);
            }
          }
        }
      }
    }

    public void CreateDictationPart(Stream dictationStream, string contentType)
    {
      // The existing audio is removed before the arguments are checked, so a call with a null
      // stream or content type still deletes it before throwing ArgumentNullException.
      if (this.package.PartExists(LegacyDeviceUploadPackage.DictationPartUri))
        this.package.DeletePart(LegacyDeviceUploadPackage.DictationPartUri);
      if (dictationStream != null && contentType != null)
      {
        // Audio is stored without compression, and the given content type is what
        // DictationAudioType later reports.
        PackagePart packagePart = this.package.CreatePart(LegacyDeviceUploadPackage.DictationPartUri, contentType, CompressionOption.NotCompressed);
        // Copies from the source stream's current position to its end.
        dictationStream.CopyTo(packagePart.GetStream(FileMode.Create, FileAccess.Write));
      }
      else
        throw new ArgumentNullException();
    }
    public string DictationAudioType
    {
      get
      {
        // Returns the content type given to CreateDictationPart, or null when there is no audio
        // part.
        return this.package.PartExists(LegacyDeviceUploadPackage.DictationPartUri) ? this.package.GetPart(LegacyDeviceUploadPackage.DictationPartUri).ContentType : null;
      }
    }
    public Stream DictationStream
    {
      get
      {
        // Each call opens a new stream on the audio part, and the caller is responsible for
        // disposing it.
        return this.package.PartExists(LegacyDeviceUploadPackage.DictationPartUri) ? this.package.GetPart(LegacyDeviceUploadPackage.DictationPartUri).GetStream() : null;
      }
    }
  }
}
