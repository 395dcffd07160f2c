using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A posted dictation: where it was created, where its audio goes (edit-media) and its
    /// transcription.
    /// </summary>
    public class ServiceResponseDictationData
    {
        public ServiceResponseDictationData(Uri createdUri, Uri editMediaLink, Uri transcriptionLink, DictationInfo dictationInfo)
        {
            CreatedUri = createdUri;
            EditMediaLink = editMediaLink;
            TranscriptionLink = transcriptionLink;
            DictationInfo = dictationInfo;
        }

        public Uri CreatedUri { get; }

        public Uri EditMediaLink { get; }

        public Uri TranscriptionLink { get; }

        public DictationInfo DictationInfo { get; }
    }
}
