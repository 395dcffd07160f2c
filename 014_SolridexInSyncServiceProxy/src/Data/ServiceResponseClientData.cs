/*
 * Holds a client read from the service together with the related links found on its entry. The
 * constructor sets everything once: the entry Id and the Client go to ServiceResponseData, and
 * each of the sixteen links is copied into its own get-only property. Nothing is checked for null,
 * so a link passed as null stays null.
 */
using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// The client (organisation) and the related links of its entry.
    /// </summary>
    public class ServiceResponseClientData : ServiceResponseData<Client>
    {
        /// <summary>
        /// Every link parameter is a positional Uri, so two swapped arguments still compile and
        /// store each link under the other's name; keep the calling code's order in step with this
        /// list, with id first and client last.
        /// </summary>
        public ServiceResponseClientData(
            Uri id,
            Uri documentTypeGroupsURL,
            Uri documentTypeLocationsURL,
            Uri labelsURL,
            Uri settingsURL,
            Uri supportInformationURL,
            Uri appointmentSearchURL,
            Uri patientSearchURL,
            Uri passwordComplexitySettingsURL,
            Uri transcriptionSearchURL,
            Uri documentTemplateSearchURL,
            Uri headerConfigurationsURL,
            Uri headerConfigurationSearchURL,
            Uri artifactSearchURL,
            Uri documentTypesURL,
            Uri usersDefaultDocumentTypesURL,
            Uri locationsUri,
            Client client)
            : base(id, client)
        {
            DocumentTypeGroupsURL = documentTypeGroupsURL;
            DocumentTypeLocationsURL = documentTypeLocationsURL;
            LabelsURL = labelsURL;
            SettingsURL = settingsURL;
            SupportInformationURL = supportInformationURL;
            AppointmentSearchURL = appointmentSearchURL;
            PatientSearchURL = patientSearchURL;
            PasswordComplexitySettingsURL = passwordComplexitySettingsURL;
            TranscriptionSearchURL = transcriptionSearchURL;
            DocumentTemplateSearchURL = documentTemplateSearchURL;
            HeaderConfigurationsURL = headerConfigurationsURL;
            HeaderConfigurationSearchURL = headerConfigurationSearchURL;
            ArtifactSearchURL = artifactSearchURL;
            DocumentTypesURL = documentTypesURL;
            UsersDefaultDocumentTypesURL = usersDefaultDocumentTypesURL;
            LocationsUri = locationsUri;
        }

        /// <summary>
        /// The properties have no setters, so changing a link means building a new instance with
        /// every argument again.
        /// </summary>
        public Uri DocumentTypeGroupsURL { get; }

        public Uri DocumentTypeLocationsURL { get; }

        public Uri LabelsURL { get; }

        public Uri SettingsURL { get; }

        public Uri SupportInformationURL { get; }

        public Uri AppointmentSearchURL { get; }

        public Uri PatientSearchURL { get; }

        public Uri PasswordComplexitySettingsURL { get; }

        public Uri TranscriptionSearchURL { get; }

        public Uri DocumentTemplateSearchURL { get; }

        public Uri HeaderConfigurationsURL { get; }

        public Uri HeaderConfigurationSearchURL { get; }

        public Uri ArtifactSearchURL { get; }

        public Uri DocumentTypesURL { get; }

        public Uri UsersDefaultDocumentTypesURL { get; }

        /// <summary>
        /// This link is read back under this exact name, which ends in Uri rather than URL like the
        /// others.
        /// </summary>
        public Uri LocationsUri { get; }
    }
}
