/*
 * Maps service proxy responses and containers to local database entities, view models and
 * shared-model objects. Each method is a stateless copy from its inputs into a new object, with no
 * service or database calls of its own. Most take the Id from the outer response or container and
 * every other field from its Data or Content payload, so the local object keeps the identifier the
 * service assigned. Except for the null checks on the optional visit location and resource, a null
 * input or payload throws when it is first dereferenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solridex.InSync.Common;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.ViewModels;
using Solridex.ShadowSync.Model;
using Location = Solridex.InSync.Subsystems.Database.Entities.Location;
using Client = Solridex.InSync.Subsystems.Database.Entities.Client;
using ClientSettings = Solridex.InSync.Subsystems.Database.Entities.ClientSettings;
using DocumentType = Solridex.InSync.Subsystems.Database.Entities.DocumentType;
namespace Solridex.InSync
{
    public static class ServiceProxyBridge
    {
        /// <summary>
        /// Creates the login from the service response data item.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="appointmentsSearchURL">The appointments search URL.</param>
        /// <param name="headerConfigurationSearchURL">The header configuration search URL.</param>
        /// <param name="artifactSearchURL">The artifact search URL.</param>
        /// <param name="emailVerificationURL">The email verification URL.</param>
        /// <returns>Login.</returns>
        public static Login CreateLogin(ServiceResponseUserData user, Uri appointmentsSearchURL, Uri headerConfigurationSearchURL, 
            Uri artifactSearchURL, Uri emailVerificationURL)
        {
            // Most endpoint URLs come from the user record. The appointments search, header
            // configuration search, artifact search and email verification URLs are not part of
            // that record, so the caller must supply them, and the Login combines both sources.
            return new Login
            {
                AppointmentsSearchURL = appointmentsSearchURL,
                AppointmentsURL = user.AppointmentsURL,
                ArtifactSearchURL = artifactSearchURL,
                ClientURL = user.ClientURL,
                DictationsURL = user.DictationsURL,
                DictationTemplatesURL = user.DictationTemplatesURL,
                DocumentTypesURL = user.DocumentTypesURL,
                HeaderConfigurationSearchURL = headerConfigurationSearchURL,
                Id = user.Id,
                LocationsURL = user.LocationsURL,
                PasswordURL = user.PasswordURL,
                ProxyUsersURL = user.ProxyUsersURL,
                ResourcesURL = user.ResourcesURL,
                SettingsURL = user.SettingsURL,
                TicketsURL = user.TicketsURL,
                WorkflowSearchURL = user.WorkflowSearchURL,
                ContactInfoURL = user.ContactInfoURL,
                EmailVerificationURL = emailVerificationURL
            };
        }

        /// <summary>
        /// Creates the User database entity from the ServiceResponseData model.
        /// </summary>
        /// <returns>User.</returns>
        public static User CreateUser(ServiceResponseUserData user)
        {
            // With a null user, Data or Name these reads give null, and the initializer below then
            // throws NullReferenceException at its first member access through data or name.
            var data = user?.Data;
            var name = data?.Name;
            // Id comes from the response wrapper. The name parts, the user name and the dictation
            // id come from the nested Data and Name payloads.
            return new User
            {
                DictationId = data.DictationId,
                FirstName = name.First,
                FullName = name.FullName,
                Id = user.Id,
                LastName = name.Last,
                MiddleName = name.Middle,
                Prefix = name.Prefix,
                Suffix = name.Suffix,
                UserName = data.UserName
            };
        }

        /// <summary>
        /// Creates the header configuration model from the HeaderConfigurationData.
        /// </summary>
        /// <param name="headerConfiguration">The header configuration.</param>
        /// <returns>Solridex.InSync.Subsystems.Database.Entities.HeaderConfiguration.</returns>
        public static HeaderConfiguration CreateHeaderConfiguration(HeaderConfigurationContainer headerConfiguration)
        {
            // The container Content is assigned directly as the stored configuration, and the
            // container Id becomes the entity Id.
            return new HeaderConfiguration
            {
                Id = headerConfiguration.Id,
                Configuration = headerConfiguration.Content
            };
        }

        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <returns>Client.</returns>
        public static Client CreateClient(ServiceResponseClientData client)
        {
            // Only Code and Name are taken from the payload; the Id comes from the response
            // wrapper, not from the data.
            var clientData = client.Data;
            return new Client
            {
                Id = client.Id,
                Code = clientData.Code,
                Name = clientData.Name
            };
        }

        /// <summary>
        /// Creates the Labels entity from the ClientLabelsContainer.
        /// </summary>
        /// <param name="clientLabels">The client labels.</param>
        /// <returns>Labels.</returns>
        public static Labels CreateLabels(GenericContainer<ClientLabels> clientLabels)
        {
            // Each label is copied by name, one to one. A label that is not listed in this
            // initializer is not carried over to the entity.
            var labels = clientLabels.Content;
            return new Labels
            {
                Id = clientLabels.Id,
                AccountNumber = labels.AccountNumber,
                AdmitDate = labels.AdmitDate,
                Appointment = labels.Appointment,
                AppointmentDate = labels.AppointmentDate,
                Appointments = labels.Appointments,
                Bed = labels.Bed,
                Birthdate = labels.Birthdate,
                Dictator = labels.Dictator,
                DischargeDate = labels.DischargeDate,
                Encounter = labels.Encounter,
                Floor = labels.Floor,
                Gender = labels.Gender,
                Order = labels.Order,
                OrderDescription = labels.OrderDescription,
                OrderNumber = labels.OrderNumber,
                Orders = labels.Orders,
                OrdersOrderNumber = labels.OrdersOrderNumber,
                Patient = labels.Patient,
                PatientClass = labels.PatientClass,
                PatientId = labels.PatientId,
                PatientLetter = labels.PatientLetter,
                PatientName = labels.PatientName,
                Patients = labels.Patients,
                PatientType = labels.PatientType,
                UserField1 = labels.UserField1,
                UserField2 = labels.UserField2,
                UserField3 = labels.UserField3,
                UserField4 = labels.UserField4,
                UserField5 = labels.UserField5
            };
        }

        /// <summary>
        /// Creates the document type.
        /// </summary>
        /// <param name="documentType">The document type.</param>
        /// <returns>DocumentType.</returns>
        public static DocumentType CreateDocumentType(ServiceResponseData<ShadowSync.Model.DocumentType> documentType)
        {
            var data = documentType.Data;
            return new DocumentType
            {
                Id = documentType.Id,
                Code = data.Code,
                Name = data.Name,
                PromptType = data.EmulationPromptType
            };
        }

        /// <summary>
        /// Creates the contact information.
        /// </summary>
        /// <param name="contactInfoContainer">The contact information container.</param>
        /// <returns>ContactInfo.</returns>
        public static ContactInfo CreateContactInfo(ClientUserContactInfoContainer contactInfoContainer)
        {
            // Only the email address is kept from the contact payload, under the container Id.
            return new ContactInfo
            {
                Id = contactInfoContainer.Id,
                Email = contactInfoContainer.Content.Email
            };
        }

        /// <summary>
        /// Creates the client settings.
        /// </summary>
        /// <param name="clientSettingsContainer">The client settings container.</param>
        /// <returns>ClientSettings.</returns>
        public static ClientSettings CreateClientSettings(ClientSettingsContainer clientSettingsContainer)
        {
            // Copies the three save permissions and the email verification expiration, and the
            // container Id becomes the entity Id.
            var clientSettings = clientSettingsContainer.Content;
            return new ClientSettings
            {
                Id = clientSettingsContainer.Id,
                CanSaveInSyncDictations = clientSettings.CanSaveInSyncDictations,
                CanSaveInSyncPassword = clientSettings.CanSaveInSyncPassword,
                CanSaveMobilePassword = clientSettings.CanSaveMobilePassword,
                EmailVerificationExpiration = clientSettings.EmailVerificationExpiration
            };
        }

        /// <summary>
        /// Converts to documenttypeprompttype.
        /// </summary>
        /// <param name="emulationPromptType">Type of the emulation prompt.</param>
        /// <returns>DocumentTypePromptType.</returns>
        public static DocumentTypePromptType ToDocumentTypePromptType(this EmulationPromptType? emulationPromptType)
        {
            // A null input, or a value outside the three handled cases, falls through to None. For
            // example, AccountNumber maps to AccountNumber, while null gives None.
            if (emulationPromptType.HasValue)
            {
                switch (emulationPromptType.Value)
                {
                    case EmulationPromptType.PatientID:
                        return DocumentTypePromptType.PatientID;
                    case EmulationPromptType.AccountNumber:
                        return DocumentTypePromptType.AccountNumber;
                    case EmulationPromptType.OrderNumber:
                        return DocumentTypePromptType.OrderNumber;
                }
            }
            return DocumentTypePromptType.None;
        }

        /// <summary>
        /// Creates the legacyappointment.
        /// </summary>
        /// <param name="patient">The patient.</param>
        /// <param name="visit">The visit.</param>
        /// <returns>LegacyAppointment.</returns>
        public static LegacyAppointment CreateLegacyAppointment(PatientContainer patient, PatientVisitContainer visit)
        {
            // The appointment is built from the visit content, with the patient content attached
            // whole as Patient. The patient container's own Id is not read.
            var thevisit = visit.Content;
            // HasDictation treats a null DictationCount as zero: a count of 2 gives true, and null
            // or 0 gives false. The raw count is also copied to DictationCount further down.
            var result = new LegacyAppointment
            {
                Data = new UserFieldsConstruct
                {
                    OrderNumber = thevisit.OrderNumber,
                    UserField1 = thevisit.UserField1,
                    UserField2 = thevisit.UserField2,
                    UserField3 = thevisit.UserField3,
                    UserField4 = thevisit.UserField4,
                    UserField5 = thevisit.UserField5
                },
                Date = thevisit.AppointmentDate,
                Description = thevisit.Description,
                Patient = patient.Content,
                HasDictation = thevisit.DictationCount.GetValueOrDefault(0) > 0,
                AccountNumber = thevisit.AccountNumber
            };
            // The visit holds location and schedule resource only as bare ids. Each id is wrapped
            // in a shared-model object that has only Id set, and a null id leaves the property at
            // its default.
            var location = thevisit.Location;
            if (location != null)
            {
                result.Location = new ShadowSync.Model.Location
                {
                    Id = location
                };
            }
            // Same rule as for Location: a null ScheduleResource leaves Resource unset.
            var resource = thevisit.ScheduleResource;
            if (resource != null)
            {
                result.Resource = new ShadowSync.Model.Resource
                {
                    Id = resource
                };
            }
            // The remaining visit fields, such as the physician, facility, bed, room, status and
            // date values, are copied directly by name onto the appointment after the initializer.
            result.AccountNumber = thevisit.AccountNumber;
            result.AdmitDate = thevisit.AdmitDate;
            result.AdmittingPhysician = thevisit.AdmittingPhysician;
            result.AppointmentClientCode = thevisit.AppointmentClientCode;
            result.AppointmentStatusID = thevisit.AppointmentStatusID;
            result.AttendingPhysician = thevisit.AttendingPhysician;
            result.Bed = thevisit.Bed;
            result.ConsultingPhysician = thevisit.ConsultingPhysician;
            result.DictationCount = thevisit.DictationCount;
            result.DischargeDate = thevisit.DischargeDate;
            result.Facility = thevisit.Facility;
            result.Floor = thevisit.Floor;
            result.PatientClass = thevisit.PatientClass;
            result.PatientLocation = thevisit.PatientLocation;
            result.PatientType = thevisit.PatientType;
            result.PrimaryCarePhysician = thevisit.PrimaryCarePhysician;
            result.ReferringPhysician = thevisit.ReferringPhysician;
            result.Room = thevisit.Room;
            result.Type = thevisit.Type;
            return result;
        }

        /// <summary>
        /// Creates the order.
        /// </summary>
        /// <param name="patientContainer">The patient container.</param>
        /// <param name="patientVisitContainer">The patient visit container.</param>
        /// <param name="patientOrderContainer">The patient order container.</param>
        /// <returns>OrderViewModel.</returns>
        public static OrderViewModel CreateOrder(PatientContainer patientContainer, PatientVisitContainer patientVisitContainer,
            PatientOrderContainer patientOrderContainer)
        {
            // The view model is filled from the order content alone, field for field, including
            // its five user fields.
            var patientOrder = patientOrderContainer.Content;
            var result = new OrderViewModel
            {
                AccessionNumber = patientOrder.AccessionNumber,
                AccountNumber = patientOrder.AccountNumber,
                DateObserved = patientOrder.DateObserved,
                DateRequested = patientOrder.DateRequested,
                Description = patientOrder.Description,
                Id = patientOrder.Id,
                ItemCode = patientOrder.ItemCode,
                Notes = patientOrder.Notes,
                OrderingPhysician = patientOrder.OrderingPhysician,
                OrderNumber = patientOrder.OrderNumber,
                OrderStatusCode = patientOrder.OrderStatusCode,
                UserField1 = patientOrder.UserField1,
                UserField2 = patientOrder.UserField2,
                UserField3 = patientOrder.UserField3,
                UserField4 = patientOrder.UserField4,
                UserField5 = patientOrder.UserField5
            };
            return result;
        }

        /// <summary>
        /// Creates the location.
        /// </summary>
        /// <param name="locationData">The location data.</param>
        /// <returns>Location.</returns>
        public static Location CreateLocation(ServiceResponseLocationData locationData)
        {
            // Prefix, suffix and padded length are copied as separate triples for patient ids,
            // account numbers and order numbers. The service's LocationName and LocationID become
            // Name and LocationId, and the response Id becomes the entity Id.
            return new Location
            {
                Id = locationData.Id,
                Name = locationData.LocationName,
                LocationId = locationData.LocationID,
                PatientIdPrefix = locationData.PatientIdPrefix,
                PatientIdSuffix = locationData.PatientIdSuffix,
                PatientIdPaddedLength = locationData.PatientIdPaddedLength,
                AccountNumberPrefix = locationData.AccountNumberPrefix,
                AccountNumberSuffix = locationData.AccountNumberSuffix,
                AccountNumberPaddedLength = locationData.AccountNumberPaddedLength,
                OrderNumberPrefix = locationData.OrderNumberPrefix,
                OrderNumberSuffix = locationData.OrderNumberSuffix,
                OrderNumberPaddedLength = locationData.OrderNumberPaddedLength
            };
        }
    }
}
