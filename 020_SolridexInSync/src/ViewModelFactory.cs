/*
 * Turns service responses, model records, saved dictation details and stored logins into the view
 * models the UI binds to. Most overloads copy fields into a new view model. Overloads that take a
 * CacheManagementSubsystem first ask the cache for the view model under the record's Id and update
 * that instance, so every screen that fetches the same Id from the cache sees the change. Larger
 * builders reuse the small ones: users and patients get names from the NameConstruct overload, and
 * appointments get location, resource and user fields the same way. The generic overloads at the
 * end map whole sequences through any of these methods.
 */
using Solridex.Encryption;
using Solridex.InSync.Common;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Connections.Entities;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ClientLabels = Solridex.ShadowSync.Model.ClientLabels;
using ClientSettings = Solridex.ShadowSync.Model.ClientSettings;
using ClientSupportInformation = Solridex.ShadowSync.Model.ClientSupportInformation;
using ClientUser = Solridex.ShadowSync.Model.ClientUser;
using ClientUserSettings = Solridex.ShadowSync.Model.ClientUserSettings;
using DocumentType = Solridex.ShadowSync.Model.DocumentType;
using DocumentTypeGroup = Solridex.ShadowSync.Model.DocumentTypeGroup;
using EmulationPromptType = Solridex.ShadowSync.Model.EmulationPromptType;
using Location = Solridex.ShadowSync.Model.Location;
using NameConstruct = Solridex.ShadowSync.Model.NameConstruct;
using Patient = Solridex.ShadowSync.Model.Patient;
using PasswordComplexitySettings = Solridex.ShadowSync.Model.PasswordComplexitySettings;
using Server = Solridex.InSync.Subsystems.Connections.Entities.Server;
using Transcription = Solridex.ShadowSync.Model.Transcription;
using TranscriptionTag = Solridex.ShadowSync.Model.TranscriptionTag;
using UserFieldsConstruct = Solridex.ShadowSync.Model.UserFieldsConstruct;

namespace Solridex.InSync
{
    /// <summary>
    /// Holds no state of its own. Each method works only on its arguments, the cache passed in, the
    /// clock and the machine name, so callers may use the methods in any order.
    /// </summary>
    public static class ViewModelFactory
    {
        /// <summary>
        /// Copies each complexity rule one to one with no range checks, so values such as
        /// MinimumLength reach the view model exactly as the server sent them.
        /// </summary>
        public static ClientPasswordComplexitySettingsViewModel Create(PasswordComplexitySettings passwordComplexitySettings)
        {
            return new ClientPasswordComplexitySettingsViewModel
            {
                HistoryCount = passwordComplexitySettings.HistoryCount,
                IsCaseSensitive = passwordComplexitySettings.IsCaseSensitive,
                MinimumLength = passwordComplexitySettings.MinimumLength,
                PatternLength = passwordComplexitySettings.PatternLength,
                RequireLowerCase = passwordComplexitySettings.RequireLowerCase,
                RequireNumerical = passwordComplexitySettings.RequireNumerical,
                RequireSpecial = passwordComplexitySettings.RequireSpecial,
                RequireUpperCase = passwordComplexitySettings.RequireUpperCase,
                UsernamePatternLength = passwordComplexitySettings.UsernamePatternLength,
            };
        }

        /// <summary>
        /// DisplayName is never set here. The user overloads fill it in afterwards from First, Last
        /// or FullName, so other callers get a null DisplayName. A null name throws
        /// NullReferenceException on the first property read.
        /// </summary>
        public static NameViewModel Create(NameConstruct name)
        {
            return new NameViewModel
            {
                FullName = name.FullName,
                First = name.First,
                Last = name.Last,
                Middle = name.Middle,
                Prefix = name.Prefix,
                Suffix = name.Suffix,
            };
        }

        /// <summary>
        /// Copies the order number and the five user fields. The patient and appointment builders
        /// call this only when their Data part is not null, so those view models keep their old
        /// UserFields otherwise.
        /// </summary>
        public static SolridexUserFieldsViewModel Create(UserFieldsConstruct userFields)
        {
            return new SolridexUserFieldsViewModel
            {
                OrderNumber = userFields.OrderNumber,
                UserField1 = userFields.UserField1,
                UserField2 = userFields.UserField2,
                UserField3 = userFields.UserField3,
                UserField4 = userFields.UserField4,
                UserField5 = userFields.UserField5,
            };
        }

        /// <summary>
        /// Merges a schedule resource into the cached view model, or into a new one when the record
        /// has no Id.
        /// </summary>
        public static ScheduleResourceViewModel Create(ShadowSync.Model.Resource resource, CacheManagementSubsystem cache)
        {
            //find existing resource
            ScheduleResourceViewModel viewModel;
            // With an Id the cache supplies the instance; without one the result is a new view
            // model that is never saved, because nothing here sets its Id.
            if (resource.Id != null)
            {
                viewModel = cache.GetScheduleResource(resource.Id);
            }
            else
            {
                viewModel = new ScheduleResourceViewModel();
            }

            // A null Code or Name keeps the current value instead of erasing it. For example, a
            // record with Code "R1" and no Name changes only Code on the cached view model.
            viewModel.Code = resource.Code ?? viewModel.Code;
            viewModel.Name = resource.Name ?? viewModel.Name;

            // Only a view model with an Id is written back to the cache, so the merged Code and
            // Name persist for later lookups of the same resource.
            if (viewModel.Id != null)
            {
                cache.Save(viewModel);
            }

            return viewModel;
        }

        /// <summary>
        /// The service's Location value becomes TemplateUri; the other three fields keep their
        /// names.
        /// </summary>
        public static DictationTemplateViewModel Create(ServiceProxy.Data.ServiceResponseTemplateData template)
        {
            return new DictationTemplateViewModel
            {
                Id = template.Id,
                TemplateUri = template.Location,
                MediaLink = template.MediaLink,
                Description = template.Description
            };
        }

        /// <summary>
        /// Reads container.Content once and copies the label texts. A null container or null
        /// content throws NullReferenceException.
        /// </summary>
        public static ClientLabelsViewModel CreateLabelsViewModel(GenericContainer<ClientLabels> container)
        {
            ClientLabels contents = container.Content;
            return new ClientLabelsViewModel
            {
                AppointmentDate = contents.AppointmentDate,
                Birthdate = contents.Birthdate,
                Dictator = contents.Dictator,
                Gender = contents.Gender,
                OrderNumber = contents.OrderNumber,
                PatientId = contents.PatientId,
                PatientName = contents.PatientName,
                AccountNumber = contents.AccountNumber,
                UserField1 = contents.UserField1,
                UserField2 = contents.UserField2,
                UserField3 = contents.UserField3,
                UserField4 = contents.UserField4,
                UserField5 = contents.UserField5
            };
        }

        /// <summary>
        /// The Id comes from the container and the email from its content, so both must be present.
        /// </summary>
        public static ContactInfoViewModel Create(ClientUserContactInfoContainer container)
        {
            return new ContactInfoViewModel
            {
                Id = container.Id,
                Email = container.Content.Email
            };
        }

        /// <summary>
        /// Each nullable setting falls back to GetValueOrDefault: a missing flag becomes false, and
        /// a missing EmailVerificationExpiration becomes the default of its type.
        /// </summary>
        public static ClientSettingsViewModel Create(ClientSettingsContainer container)
        {
            ClientSettings contents = container.Content;
            return new ClientSettingsViewModel
            {
                CanSaveMobilePassword = contents.CanSaveMobilePassword.GetValueOrDefault(),
                CanSaveInSyncPassword = contents.CanSaveInSyncPassword.GetValueOrDefault(),
                CanSaveInSyncDictations = contents.CanSaveInSyncDictations.GetValueOrDefault(),
                EmailVerificationExpiration = contents.EmailVerificationExpiration.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Copies the support details from the response's Data. The source property HelpDeskEMail
        /// maps to HelpDeskEmail, and every logo and link is copied as is, nulls included.
        /// </summary>
        public static ClientSupportInformationViewModel Create(ServiceProxy.Data.ServiceResponseData<ClientSupportInformation> container)
        {
            ClientSupportInformation contents = container.Data;
            return new ClientSupportInformationViewModel
            {
                LicenseDescription = contents.LicenseDescription,
                SystemName = contents.SystemName,
                HelpDeskPhone = contents.HelpDeskPhone,
                HelpDeskEmail = contents.HelpDeskEMail,
                InQuiryLogo = contents.InQuiryLogo,
                InSyncLogo = contents.InSyncLogo,
                InScribeLogo = contents.InScribeLogo,
                HelpDeskURL = contents.HelpDeskURL,
                CompanyEmail = contents.CompanyEmail,
                CompanyURL = contents.CompanyURL,
                InQuiryURL = contents.InQuiryURL,
                InQuiryHelpURL = contents.InQuiryHelpURL,
                InSyncHelpURL = contents.InSyncHelpURL,
                InScribeHelpURL = contents.InScribeHelpURL,
                WelcomeURL = contents.WelcomeURL,
                SoftwareURL = contents.SoftwareURL,
                MobileInstructions = contents.MobileInstructions
            };
        }

        /// <summary>
        /// Unlike the resource overload, every value here overwrites the cached client, nulls
        /// included, so a response that lacks a field clears it on the shared view model.
        /// </summary>
        public static ClientViewModel Create(ServiceProxy.Data.ServiceResponseClientData client, CacheManagementSubsystem cache)
        {
            // Lookup by the response Id happens first, so every screen holding this client from
            // the cache sees the new name, code, active flag and links.
            ClientViewModel viewModel = cache.GetClient(client.Id);

            // Id is assigned again from the response so the instance carries it even if the cache
            // returns one without it.
            viewModel.Id = client.Id;

            viewModel.Name = client.Data.Name;
            viewModel.Code = client.Data.Code;
            viewModel.IsActive = client.Data.IsActive;

            //Map urls for sent response
            viewModel.DocumentTypeGroupsUri = client.DocumentTypeGroupsURL;
            // Each service link for the client's sub-resources is stored as sent, and a missing
            // link replaces any earlier one with null.
            viewModel.DocumentTypeLocationsUri = client.DocumentTypeLocationsURL;
            viewModel.LabelsUri = client.LabelsURL;
            viewModel.SettingsUri = client.SettingsURL;
            viewModel.SupportInformationUri = client.SupportInformationURL;
            viewModel.AppointmentSearchUri = client.AppointmentSearchURL;
            viewModel.PatientSearchUri = client.PatientSearchURL;
            viewModel.PasswordComplexitySettingsUri = client.PasswordComplexitySettingsURL;
            viewModel.TranscriptionsSearchUri = client.TranscriptionSearchURL;
            viewModel.DocumentTemplateSearchUri = client.DocumentTemplateSearchURL;

            return viewModel;
        }

        /// <summary>
        /// Builds the display name first, then applies it to the cached user for the response Id.
        /// </summary>
        public static UserViewModel Create(ServiceProxy.Data.ServiceResponseUserData user, CacheManagementSubsystem cache)
        {
            NameViewModel name;

            // With a name record, FullName falls back to UserName and DisplayName is "Last, First"
            // when both parts exist, else FullName. For example, First "A" and Last "B" give "B,
            // A". With only First "A" and FullName null, both FullName and DisplayName become
            // UserName.
            if (user.Data.Name != null)
            {
                name = ViewModelFactory.Create(user.Data.Name);
                if (name.FullName == null)
                {
                    name.FullName = user.Data.UserName;
                }

                if (name.First != null && name.Last != null)
                {
                    name.DisplayName = String.Format("{0}, {1}", name.Last, name.First);
                }
                else
                {
                    name.DisplayName = name.FullName;
                }
            }
            else
            {
                // Without a name record, only FullName and DisplayName are set, both to UserName.
                // First and Last stay null.
                name = new NameViewModel();
                name.FullName = user.Data.UserName;
                name.DisplayName = user.Data.UserName;
            }

            // The cached user's Name is replaced with the new NameViewModel instead of being
            // edited, so any earlier name parts are dropped.
            UserViewModel viewModel = cache.GetUser(user.Id);
            viewModel.Name = name;
            viewModel.UserName = user.Data.UserName;

            return viewModel;
        }

        /// <summary>
        /// Same name rules as the previous overload, for a user reached as a proxy under another
        /// client. The display name is then tagged with that client's code, and the user is linked
        /// to the client.
        /// </summary>
        public static UserViewModel Create(ServiceProxy.Data.ServiceResponseProxyUserData user, ClientViewModel client, CacheManagementSubsystem cache)
        {
            NameViewModel name;

            if (user.Data.Name != null)
            {
                name = ViewModelFactory.Create(user.Data.Name);
                if (name.FullName == null)
                {
                    name.FullName = user.Data.UserName;
                }

                if (name.First != null && name.Last != null)
                {
                    name.DisplayName = String.Format("{0}, {1}", name.Last, name.First);
                }
                else
                {
                    name.DisplayName = name.FullName;
                }
            }
            else
            {
                name = new NameViewModel();
                name.FullName = user.Data.UserName;
                name.DisplayName = user.Data.UserName;
            }

            // Appends the client code in parentheses: with First "A", Last "B" and client Code
            // "C1" the result is "B, A (C1)". A null client throws here.
            name.DisplayName = String.Format("{0} ({1})", name.DisplayName, client.Code);

            UserViewModel viewModel = cache.GetUser(user.Id);
            viewModel.Name = name;
            viewModel.UserName = user.Data.UserName;
            // Client is set on the shared cached user, so the link is visible wherever that user
            // Id is read from the cache.
            viewModel.Client = client;

            return viewModel;
        }

        /// <summary>
        /// A missing SessionTimeout becomes its type's default through GetValueOrDefault, and the
        /// other two settings are copied unchanged.
        /// </summary>
        public static UserSettingsViewModel Create(ServiceProxy.Data.ServiceResponseData<ClientUserSettings> container)
        {
            ClientUserSettings contents = container.Data;
            return new UserSettingsViewModel
            {
                SessionTimeout = contents.SessionTimeout.GetValueOrDefault(),
                CanSaveInSyncPassword = contents.CanSaveInSyncPassword,
                EmailVerificationPolicy = contents.EmailVerificationPolicy
            };
        }

        /// <summary>
        /// Takes the cached document type for the Id, or a new uncached one without an Id. Name,
        /// ShortName and Client are then overwritten, nulls included. The view model is not saved
        /// back to the cache here.
        /// </summary>
        public static DocumentTypeViewModel Create(ServiceProxy.Data.ServiceResponseData<DocumentType> documentType, ClientViewModel client, CacheManagementSubsystem cache)
        {
            DocumentTypeViewModel viewModel;
            if (documentType.Id != null)
            {
                viewModel = cache.GetDocumentType(documentType.Id);
            }
            else
            {
                viewModel = new DocumentTypeViewModel();
            }

            viewModel.Name = documentType.Data.Name;
            viewModel.ShortName = documentType.Data.Code;
            viewModel.Client = client;

            // A cached instance may still hold a location from an earlier use; it is cleared every
            // time this overload runs.
            viewModel.Location = null;

            EmulationPromptType? emulationDataType = documentType.Data.EmulationPromptType;
            // Only the three listed prompt types map across. A null EmulationPromptType or any
            // other value falls to the default branch and becomes DocumentTypePromptType.None.
            switch (emulationDataType)
            {
                case EmulationPromptType.AccountNumber:
                    viewModel.PromptType = DocumentTypePromptType.AccountNumber;
                    break;
                case EmulationPromptType.OrderNumber:
                    viewModel.PromptType = DocumentTypePromptType.OrderNumber;
                    break;
                case EmulationPromptType.PatientID:
                    viewModel.PromptType = DocumentTypePromptType.PatientID;
                    break;
                default:
                    viewModel.PromptType = DocumentTypePromptType.None;
                    break;
            }

            return viewModel;
        }

        /// <summary>
        /// Always goes through the cache by Id, so Id must be usable as a cache key. Name,
        /// LocationID and Client overwrite the cached values even when null.
        /// </summary>
        public static LocationViewModel Create(ServiceProxy.Data.ServiceResponseLocationData location, ClientViewModel client, CacheManagementSubsystem cache)
        {
            LocationViewModel viewModel = cache.GetLocation(location.Id);

            viewModel.Name = location.LocationName;
            viewModel.LocationID = location.LocationID;
            viewModel.Client = client;

            return viewModel;
        }

        /// <summary>
        /// Merges a location model into the cached view model, or into a new one when the model has
        /// no Id. Unlike the resource overload it never saves back to the cache.
        /// </summary>
        public static LocationViewModel Create(Location location, Uri clientId, CacheManagementSubsystem cache)
        {
            LocationViewModel viewModel;
            if (location.Id != null)
            {
                viewModel = cache.GetLocation(location.Id);
            }
            else
            {
                viewModel = new LocationViewModel();
            }

            // The client link changes only when a client Id is given. A null clientId keeps
            // whatever client the cached location already had.
            if (clientId != null)
            {
                viewModel.Client = cache.GetClient(clientId);
            }

            // A null LocationId or Name keeps the current value, so a sparse record does not blank
            // a known location.
            viewModel.LocationID = location.LocationId ?? viewModel.LocationID;
            viewModel.Name = location.Name ?? viewModel.Name;

            return viewModel;
        }

        /// <summary>
        /// Gets or makes a patient view model and fills it from the model. The cache may return
        /// null for an Id (the addToCache flag is passed on unchanged), and a patient without an Id
        /// is never looked up.
        /// </summary>
        public static PatientViewModel CreatePatient(Patient patient, Uri patientURL, Uri clientId, CacheManagementSubsystem cache, bool addToCache)
        {
            bool isContained = false;
            PatientViewModel viewModel = null;
            if (patient.Id != null)
            {
                viewModel = cache.GetPatient(patient.Id, addToCache);
            }

            // When the cache has no instance, a new view model is built with the patient's Id. It
            // is marked as not contained, so it is not saved at the end.
            if (viewModel == null)
            {
                viewModel = new PatientViewModel
                {
                    Id = patient.Id
                };
            }
            else
            {
                isContained = true;
            }

            // PatientURL, Birthdate, Code and Gender always overwrite, nulls included. Name and
            // UserFields below are replaced only when the model carries them.
            viewModel.PatientURL = patientURL;
            if (clientId != null)
            {
                // A non-null clientId resolves the client through the cache, so the patient shares
                // the cached client instance; a null one leaves Client unchanged.
                viewModel.Client = cache.GetClient(clientId);
            }

            viewModel.Birthdate = patient.Birthdate;
            viewModel.Code = patient.Code;
            viewModel.Gender = patient.Gender;

            if (patient.Name != null)
            {
                viewModel.Name = ViewModelFactory.Create(patient.Name);
            }

            if (patient.Data != null)
            {
                viewModel.UserFields = ViewModelFactory.Create(patient.Data);
            }

            // Saves only an instance the cache returned. A new view model stays out of the cache
            // even when it has an Id.
            if (viewModel.Id != null && isContained)
            {
                cache.Save(viewModel);
            }

            return viewModel;
        }

        /// <summary>
        /// Same get-or-create pattern as CreatePatient, but the Id and URL come in as separate
        /// arguments rather than from the appointment record.
        /// </summary>
        public static AppointmentViewModel CreateAppointment(Uri appointmentId, Uri appointmentURL, Uri clientId, LegacyAppointment appointment, CacheManagementSubsystem cache, bool addToCache)
        {
            bool isContained = false;
            AppointmentViewModel viewModel = null;
            if (appointmentId != null)
            {
                viewModel = cache.GetAppointment(appointmentId, addToCache);
            }

            // A null appointmentId or a cache miss yields a new view model carrying appointmentId,
            // which is not saved at the end.
            if (viewModel == null)
            {
                viewModel = new AppointmentViewModel
                {
                    Id = appointmentId
                };
            }
            else
            {
                isContained = true;
            }

            viewModel.AppointmentURL = appointmentURL;

            viewModel.AppointmentDate = appointment.Date;
            viewModel.Description = appointment.Description;
            viewModel.HasDictation = appointment.HasDictation;
            viewModel.AccountNumber = appointment.AccountNumber;

            // The location goes through the Location model overload with the same clientId, so its
            // null-keeps-old merge and client lookup apply here too.
            if (appointment.Location != null)
            {
                viewModel.Location = ViewModelFactory.Create(appointment.Location, clientId, cache);
            }

            if (appointment.Data != null)
            {
                viewModel.UserFields = ViewModelFactory.Create(appointment.Data);
            }

            // The resource overload may itself save the resource to the cache, even when this
            // appointment is not saved.
            if (appointment.Resource != null)
            {
                viewModel.ScheduleResource = ViewModelFactory.Create(appointment.Resource, cache);
            }

            // These scalar fields overwrite the view model even when null. Only Location,
            // UserFields and ScheduleResource are kept when the record omits them.
            viewModel.AccountNumber = appointment.AccountNumber;
            viewModel.AdmitDate = appointment.AdmitDate;
            viewModel.AdmittingPhysician = appointment.AdmittingPhysician;
            viewModel.AppointmentClientCode = appointment.AppointmentClientCode;
            viewModel.AppointmentStatusID = appointment.AppointmentStatusID;
            viewModel.AttendingPhysician = appointment.AttendingPhysician;
            viewModel.Bed = appointment.Bed;
            viewModel.ConsultingPhysician = appointment.ConsultingPhysician;
            viewModel.DictationCount = appointment.DictationCount;
            viewModel.DischargeDate = appointment.DischargeDate;
            viewModel.Facility = appointment.Facility;
            viewModel.Floor = appointment.Floor;
            viewModel.PatientClass = appointment.PatientClass;
            viewModel.PatientLocation = appointment.PatientLocation;
            viewModel.PatientType = appointment.PatientType;
            viewModel.PrimaryCarePhysician = appointment.PrimaryCarePhysician;
            viewModel.ReferringPhysician = appointment.ReferringPhysician;
            viewModel.Room = appointment.Room;
            viewModel.Type = appointment.Type;

            // Writes back only when the cache supplied the instance and it has an Id.
            if (viewModel.Id != null && isContained)
            {
                cache.Save(viewModel);
            }

            return viewModel;
        }

        /// <summary>
        /// Builds a dictation log row. Patient-identifying fields are filled only when the
        /// session's client matches the dictation's client.
        /// </summary>
        public static DictationLogItemViewModel Create(InSyncDictationInfo dictationInfo, CacheManagementSubsystem cacheManagement, UserSessionViewModel userSession)
        {
            bool isMatchingClientContext;
            var sessionClientId = userSession?.User?.Client?.Id;
            // No session, user or client along the chain, or a dictation without a client, counts
            // as no match. In that case the patient code, patient name, account number and order
            // number below are all null.
            if (sessionClientId is null || dictationInfo.Client == null)
            {
                isMatchingClientContext = false;
            }
            else if (sessionClientId != dictationInfo.Client)
            {
                isMatchingClientContext = false;
            }
            else
            {
                isMatchingClientContext = true;
            }

            // Joins the order numbers of every attached order with ", ": orders "A1" and "B2" give
            // "A1, B2". Orders must not be null, or Select throws ArgumentNullException.
            var accessionNumbers = String.Join(", ", dictationInfo.Orders.Select(i => i.OrderNumber)); 

            // No orders give an empty join, and then the dictation's own OrderNumber is used
            // instead.
            var orderNumber = !string.IsNullOrEmpty(accessionNumbers) ? accessionNumbers : dictationInfo.OrderNumber;

            // Each related record is fetched from the cache only when its Id is not null;
            // otherwise that property stays null.
            return new DictationLogItemViewModel
            {
                FilePath = dictationInfo.FilePath,
                Client = (null == dictationInfo.Client) ? null : cacheManagement.GetClient(dictationInfo.Client),
                User = (null == dictationInfo.User) ? null : cacheManagement.GetUser(dictationInfo.User),
                DocumentType = (null == dictationInfo.DocumentType) ? null : cacheManagement.GetDocumentType(dictationInfo.DocumentType),
                Location = (null == dictationInfo.Location) ? null : cacheManagement.GetLocation(dictationInfo.Location),
                DateDictated = dictationInfo.DateDictated,
                DateSent = dictationInfo.DateSent,
                ReceiptCode = dictationInfo.ReceiptCode,
                PatientCode = isMatchingClientContext ? dictationInfo.PatientCode : null,
                PatientFullName = isMatchingClientContext ? dictationInfo.PatientFullName : null,
                AccountNumber = isMatchingClientContext ? dictationInfo.AccountNumber : null,
                OrderNumber = isMatchingClientContext ? orderNumber : null,
                DictationStatus = dictationInfo.DictationStatus,
                TranscriptionID = dictationInfo.TranscriptionID
            };
        }

        /// <summary>
        /// Resolves a group's user and document type Ids against the given lists. A null group
        /// returns null.
        /// </summary>
        public static DocumentTypeGroupViewModel Create(DocumentTypeGroup documentTypeGroup, IEnumerable<UserViewModel> availableUsers, IEnumerable<DocumentTypeViewModel> availableDocumentTypes)
        {
            if (documentTypeGroup == null)
            {
                return null;
            }

            ObservableCollection<UserViewModel> users = null;
            // Keeps the group's Id order and drops Ids with no matching user, so ["u1", "x", "u2"]
            // with only u1 and u2 available gives [u1, u2]. A repeated Id yields the same user
            // twice. If either input is null, Users stays null rather than empty.
            if ((availableUsers != null) && (documentTypeGroup.Users != null))
            {
                users = new ObservableCollection<UserViewModel>((from uri in documentTypeGroup.Users
                                                                 let user = availableUsers.FirstOrDefault(i => i.Id == uri)
                                                                 let label = new { Uri = uri, User = user }
                                                                 where label.User != null
                                                                 select label.User));
            }

            ObservableCollection<DocumentTypeViewModel> documentTypes = null;
            // Same resolution for document types: unknown Ids are dropped and order is kept. Each
            // Id scans the whole available list, so the cost grows with both list lengths.
            if ((availableDocumentTypes != null) && (documentTypeGroup.DocumentTypes != null))
            {
                documentTypes = new ObservableCollection<DocumentTypeViewModel>((from uri in documentTypeGroup.DocumentTypes
                                                                                 let documentType = availableDocumentTypes.FirstOrDefault(i => i.Id == uri)
                                                                                 let label = new { Uri = uri, DocumentType = documentType }
                                                                                 where label.DocumentType != null
                                                                                 select label.DocumentType));
            }

            return new DocumentTypeGroupViewModel
            {
                Name = documentTypeGroup.Name,
                Users = users,
                DocumentTypes = documentTypes
            };
        }

        /// <summary>
        /// Copies only the Id and Name of an associate.
        /// </summary>
        public static AssociateViewModel Create(ServiceProxy.Data.ServiceResponseAssociateData associate)
        {
            return new AssociateViewModel
            {
                Id = associate.Id,
                Name = associate.Name
            };
        }

        /// <summary>
        /// DateSigned comes from the nested Data while Id and Name come from the response itself.
        /// </summary>
        public static SignatureViewModel Create(ServiceProxy.Data.ServiceResponseSignatureData signature)
        {
            return new SignatureViewModel
            {
                Id = signature.Id,
                DateSigned = signature.Data.DateSigned,
                Name = signature.Name
            };
        }

        /// <summary>
        /// Id comes from the container; Name and Color come from its Content, which must not be
        /// null.
        /// </summary>
        public static TagViewModel CreateTagViewModel(GenericContainer<TranscriptionTag> tag)
        {
            return new TagViewModel
            {
                Id = tag.Id,
                Name = tag.Content.Name,
                Color = tag.Content.Color
            };
        }

        /// <summary>
        /// Builds a transcription row from a search result. It uses new, uncached view models for
        /// the user, document type, location and patient, so edits to them do not reach the shared
        /// cache.
        /// </summary>
        public static TranscriptionViewModel Create(ServiceProxy.Data.ServiceResponseWorkflowSearchData transcription, ClientViewModel clientViewModel, CacheManagementSubsystem cache)
        {
            TranscriptionViewModel viewModel = new TranscriptionViewModel
            {
                TID = transcription.Data.Id,
                DateDictated = transcription.Data.DateDictated,
                AppointmentDate = transcription.Data.AppointmentDate,

                TranscriptionUri = transcription.TranscriptionUri,
                HtmlContentFormatUri = transcription.HtmlContentFormatUri,
                HtmlDocumentFormatUri = transcription.HtmlDocumentFormatUri,
                PdfDocumentFormatUri = transcription.PdfDocumentFormatUri,
                TiffDocumentFormatUri = transcription.TiffDocumentFormatUri,
                XpsDocumentFormatUri = transcription.XpsDocumentFormatUri,
                SignaturesUri = transcription.SignaturesUri,
                AssociatesUri = transcription.AssociatesUri,
                CommentUri = transcription.CommentUri,
                TagsUri = transcription.TagsUri
            };

            // A user without an Id is skipped entirely, leaving User null.
            if (transcription.Data.User != null && transcription.Data.User.Id != null)
            {
                viewModel.User = new UserViewModel
                {
                    Id = transcription.Data.User.Id
                };

                // Name parts and UserName are copied only when a name is present, so a user with
                // an Id but no name gets no UserName. DisplayName is not set on this path.
                if (transcription.Data.User.Name != null)
                {
                    if (viewModel.User.Name == null)
                    {
                        viewModel.User.Name = new NameViewModel();
                    }

                    viewModel.User.Name.First = transcription.Data.User.Name.First;
                    viewModel.User.Name.Middle = transcription.Data.User.Name.Middle;
                    viewModel.User.Name.Last = transcription.Data.User.Name.Last;
                    viewModel.User.Name.FullName = transcription.Data.User.Name.FullName;
                    viewModel.User.Name.Suffix = transcription.Data.User.Name.Suffix;
                    viewModel.User.Name.Prefix = transcription.Data.User.Name.Prefix;
                    viewModel.User.UserName = transcription.Data.User.UserName;
                }
            }

            // The document type name comes from the service if given, then from the cached type,
            // then from the work type code. For example, Name null with no cached type and Code
            // "XR" gives Name "XR".
            if (transcription.Data.WorkType != null && transcription.Data.WorkType.Id != null)
            {
                string name = transcription.Data.WorkType.Name;
                // The cache call with false may return null, which the check below allows for; the
                // cached view model is read only for its name and is not used as the result.
                DocumentTypeViewModel dt = cache.GetDocumentType(transcription.Data.WorkType.Id, false);
                if (dt != null && name == null)
                {
                    name = dt.Name;
                }

                viewModel.DocumentType = new DocumentTypeViewModel
                {
                    Id = transcription.Data.WorkType.Id,
                    ShortName = transcription.Data.WorkType.Code,
                    Name = name ?? transcription.Data.WorkType.Code
                };
            }

            // Same fallback order for the location name: service name, then cached name, then the
            // location code.
            if (transcription.Data.Location != null && transcription.Data.Location.Id != null)
            {
                string name = transcription.Data.Location.Name;
                LocationViewModel lm = cache.GetLocation(transcription.Data.Location.Id, false);
                if (lm != null && name == null)
                {
                    name = lm.Name;
                }

                viewModel.Location = new LocationViewModel
                {
                    Id = transcription.Data.Location.Id,
                    Name = name ?? transcription.Data.Location.Code
                };
            }

            // DisplayName is simply FullName here, not the "Last, First" form the user overloads
            // build.
            if (transcription.Data.Patient != null)
            {
                viewModel.Patient = new PatientViewModel
                {
                    Birthdate = transcription.Data.Patient.Birthdate,
                    Code = transcription.Data.Patient.Code,
                    Gender = transcription.Data.Patient.Gender,
                    Id = transcription.Data.Patient.Id
                };

                // The patient gets the client passed in instead of one looked up from the record.
                viewModel.Patient.Client = clientViewModel;

                if (transcription.Data.Patient.Name != null)
                {
                    viewModel.Patient.Name = new NameViewModel
                    {
                        First = transcription.Data.Patient.Name.First,
                        Middle = transcription.Data.Patient.Name.Middle,
                        Last = transcription.Data.Patient.Name.Last,
                        DisplayName = transcription.Data.Patient.Name.FullName,
                        FullName = transcription.Data.Patient.Name.FullName,
                        Prefix = transcription.Data.Patient.Name.Prefix,
                        Suffix = transcription.Data.Patient.Name.Suffix
                    };
                }
            }

            // Copies the same six fields as the UserFieldsConstruct overload, inline.
            if (transcription.Data.Data != null)
            {
                viewModel.UserFields = new SolridexUserFieldsViewModel
                {
                    UserField1 = transcription.Data.Data.UserField1,
                    UserField2 = transcription.Data.Data.UserField2,
                    UserField3 = transcription.Data.Data.UserField3,
                    UserField4 = transcription.Data.Data.UserField4,
                    UserField5 = transcription.Data.Data.UserField5,
                    OrderNumber = transcription.Data.Data.OrderNumber
                };
            }

            return viewModel;
        }

        /// <summary>
        /// Refreshes an existing transcription view model in place and returns the same instance.
        /// </summary>
        public static TranscriptionViewModel Update(TranscriptionViewModel viewModel, ServiceProxy.Data.ServiceResponseTranscriptionData transcription, ClientViewModel clientViewModel, CacheManagementSubsystem cache)
        {
            // The Id and both dates always overwrite, nulls included.
            viewModel.TID = transcription.Data.Id;
            viewModel.DateDictated = transcription.Data.DateDictated;
            viewModel.AppointmentDate = transcription.Data.AppointmentDate;

            // Each link keeps its old value when the response leaves it null, so a partial
            // response does not lose known document formats.
            viewModel.TranscriptionUri = transcription.TranscriptionUri ?? viewModel.TranscriptionUri;
            viewModel.HtmlContentFormatUri = transcription.HtmlContentFormatUri ?? viewModel.HtmlContentFormatUri;
            viewModel.HtmlDocumentFormatUri = transcription.HtmlDocumentFormatUri ?? viewModel.HtmlDocumentFormatUri;
            viewModel.PdfDocumentFormatUri = transcription.PdfDocumentFormatUri ?? viewModel.PdfDocumentFormatUri;
            viewModel.TiffDocumentFormatUri = transcription.TiffDocumentFormatUri ?? viewModel.TiffDocumentFormatUri;
            viewModel.XpsDocumentFormatUri = transcription.XpsDocumentFormatUri ?? viewModel.XpsDocumentFormatUri;

            viewModel.SignaturesUri = transcription.SignaturesUri ?? viewModel.SignaturesUri;
            viewModel.AssociatesUri = transcription.AssociatesUri ?? viewModel.AssociatesUri;
            viewModel.CommentUri = transcription.CommentUri ?? viewModel.CommentUri;
            viewModel.TagsUri = transcription.TagsUri ?? viewModel.TagsUri;

            // When the response has a user Id, the user is replaced by a new instance, dropping
            // any name the earlier user had even if this response carries none. Without a user Id
            // the old user stays.
            if (transcription.Data.User != null && transcription.Data.User.Id != null)
            {
                viewModel.User = new UserViewModel
                {
                    Id = transcription.Data.User.Id
                };

                if (transcription.Data.User.Name != null)
                {
                    if (viewModel.User.Name == null)
                    {
                        viewModel.User.Name = new NameViewModel();
                    }

                    viewModel.User.Name.First = transcription.Data.User.Name.First;
                    viewModel.User.Name.Middle = transcription.Data.User.Name.Middle;
                    viewModel.User.Name.Last = transcription.Data.User.Name.Last;
                    viewModel.User.Name.FullName = transcription.Data.User.Name.FullName;
                    viewModel.User.Name.Suffix = transcription.Data.User.Name.Suffix;
                    viewModel.User.Name.Prefix = transcription.Data.User.Name.Prefix;
                    viewModel.User.UserName = transcription.Data.User.UserName;
                }
            }

            // Same name fallback as in Create: service name, then cached type name, then code. The
            // document type is replaced only when an Id is present.
            if (transcription.Data.WorkType != null && transcription.Data.WorkType.Id != null)
            {
                string name = transcription.Data.WorkType.Name;
                DocumentTypeViewModel dt = cache.GetDocumentType(transcription.Data.WorkType.Id, false);
                if (dt != null && name == null)
                {
                    name = dt.Name;
                }

                viewModel.DocumentType = new DocumentTypeViewModel
                {
                    Id = transcription.Data.WorkType.Id,
                    ShortName = transcription.Data.WorkType.Code,
                    Name = name ?? transcription.Data.WorkType.Code
                };
            }

            // The location is replaced only when an Id is present, with the name falling back to
            // the cached name and then the code.
            if (transcription.Data.Location != null && transcription.Data.Location.Id != null)
            {
                string name = transcription.Data.Location.Name;
                LocationViewModel lm = cache.GetLocation(transcription.Data.Location.Id, false);
                if (lm != null && name == null)
                {
                    name = lm.Name;
                }

                viewModel.Location = new LocationViewModel
                {
                    Id = transcription.Data.Location.Id,
                    Name = name ?? transcription.Data.Location.Code
                };
            }

            // A present patient replaces the old one with a new view model tied to
            // clientViewModel; an absent patient keeps the previous one.
            if (transcription.Data.Patient != null)
            {
                viewModel.Patient = new PatientViewModel
                {
                    Birthdate = transcription.Data.Patient.Birthdate,
                    Code = transcription.Data.Patient.Code,
                    Gender = transcription.Data.Patient.Gender,
                    Id = transcription.Data.Patient.Id
                };

                viewModel.Patient.Client = clientViewModel;

                if (transcription.Data.Patient.Name != null)
                {
                    viewModel.Patient.Name = new NameViewModel
                    {
                        First = transcription.Data.Patient.Name.First,
                        Middle = transcription.Data.Patient.Name.Middle,
                        Last = transcription.Data.Patient.Name.Last,
                        DisplayName = transcription.Data.Patient.Name.FullName,
                        FullName = transcription.Data.Patient.Name.FullName,
                        Prefix = transcription.Data.Patient.Name.Prefix,
                        Suffix = transcription.Data.Patient.Name.Suffix
                    };
                }
            }

            // UserFields are replaced only when the response carries data.
            if (transcription.Data.Data != null)
            {
                viewModel.UserFields = new SolridexUserFieldsViewModel
                {
                    UserField1 = transcription.Data.Data.UserField1,
                    UserField2 = transcription.Data.Data.UserField2,
                    UserField3 = transcription.Data.Data.UserField3,
                    UserField4 = transcription.Data.Data.UserField4,
                    UserField5 = transcription.Data.Data.UserField5,
                    OrderNumber = transcription.Data.Data.OrderNumber
                };
            }

            return viewModel;
        }

        /// <summary>
        /// Starts a new, empty recording. It sets no document type or location, and appointmentDate
        /// defaults to null.
        /// </summary>
        public static RecordedDictationViewModel CreateNewRecordedDictation(
                string dictationFileName,
                DictationStatuses dictationStatus,
                UserViewModel user,
                PatientViewModel patient,
                AppointmentViewModel appointment,
                DateTimeOffset? appointmentDate = null,
                bool isPrimary = false,
                bool isHidden = false)
        {
            var recordedDictation = new RecordedDictationViewModel();

            recordedDictation.AppointmentDate = appointmentDate;
            recordedDictation.Patient = patient;
            recordedDictation.Appointment = appointment;
            recordedDictation.FileName = dictationFileName;
            // Stamps local time with its offset and the current machine name; the length starts at
            // zero until recording adds to it.
            recordedDictation.DateDictated = DateTimeOffset.Now;
            recordedDictation.DictationLength = TimeSpan.FromSeconds(0);
            recordedDictation.SourceMachine = Environment.MachineName;
            recordedDictation.DictationStatus = dictationStatus;
            recordedDictation.User = user;
            recordedDictation.IsStat = false;
            // A new recording is marked new, empty and not complete, and never stat.
            recordedDictation.IsNew = true;
            recordedDictation.IsPrimary = isPrimary;
            recordedDictation.IsHidden = isHidden;
            recordedDictation.IsRecordingEmpty = true;
            recordedDictation.IsRecordingComplete = false;

            return recordedDictation;
        }

        /// <summary>
        /// Starts a recording from PACS data with the status forced to Recording. Patient and
        /// Appointment are left unset, and the identifying fields are copied as flat strings
        /// instead.
        /// </summary>
        public static RecordedDictationViewModel Create(string dictationFileName, PACSData data, UserViewModel user, DocumentTypeViewModel documentType, LocationViewModel location)
        {
            var recordedDictation = new RecordedDictationViewModel();

            // Missing appointment or dictation dates fall back to the current time, so both dates
            // are always set.
            recordedDictation.AppointmentDate = data.AppointmentDate ?? DateTimeOffset.Now;
            recordedDictation.FileName = dictationFileName;
            recordedDictation.DateDictated = data.DateDictated ?? DateTimeOffset.Now;
            recordedDictation.DictationLength = TimeSpan.FromSeconds(0);
            recordedDictation.SourceMachine = Environment.MachineName;
            recordedDictation.DictationStatus = DictationStatuses.Recording;
            recordedDictation.User = user;
            recordedDictation.DocumentType = documentType;
            recordedDictation.Location = location;
            recordedDictation.IsStat = data.IsStat;
            recordedDictation.IsNew = true;
            recordedDictation.IsPrimary = false;
            recordedDictation.IsHidden = false;
            recordedDictation.PatientCode = data.PatientID;
            recordedDictation.AccountNumber = data.AccountNumber;
            recordedDictation.OrderNumber = data.OrderNumber;
            recordedDictation.UserField1 = data.UserField1;
            recordedDictation.UserField2 = data.UserField2;
            recordedDictation.UserField3 = data.UserField3;
            recordedDictation.UserField4 = data.UserField4;
            recordedDictation.UserField5 = data.UserField5;
            recordedDictation.IsRecordingEmpty = true;
            recordedDictation.IsRecordingComplete = false;

            return recordedDictation;
        }

        /// <summary>
        /// Rebuilds a recording from saved dictation details, resolving its Ids through the cache.
        /// </summary>
        public static RecordedDictationViewModel CreateRecordedDictation(InSyncDictationInfo dictation, PatientViewModel patient, AppointmentViewModel appointment, List<OrderViewModel> orders, bool isHidden, CacheManagementSubsystem cache)
        {
            var recordedDictation = new RecordedDictationViewModel();
            recordedDictation.AppointmentDate = dictation.AppointmentDate;
            recordedDictation.Patient = patient;
            recordedDictation.Appointment = appointment;
            // The orders list is copied into a new collection, so later changes to the caller's
            // list do not show here. A null list throws ArgumentNullException.
            recordedDictation.Orders = new ObservableCollection<OrderViewModel>(orders);
            recordedDictation.FileName = dictation.FilePath;
            recordedDictation.DateDictated = dictation.DateDictated;
            recordedDictation.DictationLength = dictation.DictationLength;
            recordedDictation.SourceMachine = dictation.SourceMachineName;
            // A saved dictation without a status is treated as still recording.
            recordedDictation.DictationStatus = dictation.DictationStatus == null ? DictationStatuses.Recording : dictation.DictationStatus.GetValue();
            // Document type, location and user are looked up only for non-null Ids; a missing Id
            // leaves the property null.
            recordedDictation.DocumentType = dictation.DocumentType == null ? null : cache.GetDocumentType(dictation.DocumentType);
            recordedDictation.Location = dictation.Location == null ? null : cache.GetLocation(dictation.Location);
            recordedDictation.User = dictation.User == null ? null : cache.GetUser(dictation.User);
            // A missing primary or stat flag means false.
            recordedDictation.IsPrimary = dictation.IsPrimary ?? false;
            recordedDictation.IsStat = dictation.IsStat ?? false;
            recordedDictation.OrderNumber = dictation.OrderNumber;
            recordedDictation.PatientCode = dictation.PatientCode;
            recordedDictation.AccountNumber = dictation.AccountNumber;
            recordedDictation.UserField1 = dictation.UserField1;
            recordedDictation.UserField2 = dictation.UserField2;
            recordedDictation.UserField3 = dictation.UserField3;
            recordedDictation.UserField4 = dictation.UserField4;
            recordedDictation.UserField5 = dictation.UserField5;
            recordedDictation.IsHidden = isHidden;
            recordedDictation.IsRecordingEmpty = true;
            recordedDictation.IsRecordingComplete = dictation.IsRecordingComplete;

            return recordedDictation;
        }

        /// <summary>
        /// DisplayName comes from the button's ToDisplayText extension, while Value keeps the enum
        /// itself for the command to act on.
        /// </summary>
        public static PowerMicButtonCommandViewModel Create(MicrophoneButton setting)
        {
            return new PowerMicButtonCommandViewModel
            {
                DisplayName = setting.ToDisplayText(),
                Value = setting
            };
        }

        /// <summary>
        /// Copies every order field one to one with no lookups.
        /// </summary>
        public static OrderViewModel CreateOrder(InSyncOrderInfo order)
        {
            return new OrderViewModel
            {
                AccessionNumber = order.AccessionNumber,
                AccountNumber = order.AccountNumber,
                DateObserved = order.DateObserved,
                DateRequested = order.DateRequested,
                Description = order.Description,
                Id = order.Id,
                ItemCode = order.ItemCode,
                Notes = order.Notes,
                OrderingPhysician = order.OrderingPhysician,
                OrderNumber = order.OrderNumber,
                OrderStatusCode = order.OrderStatusCode,
                UserField1 = order.UserField1,
                UserField2 = order.UserField2,
                UserField3 = order.UserField3,
                UserField4 = order.UserField4,
                UserField5 = order.UserField5
            };
        }

        /// <summary>
        /// A server without a SortPriority gets Int32.MaxValue so it sorts after every ranked
        /// server. A missing IsHidden counts as hidden.
        /// </summary>
        public static ServerViewModel Create(Server server)
        {
            return new ServerViewModel
            {
                Id = server.Id,
                Name = server.Name,
                Address = server.Address,
                SortPriority = server.SortPriority ?? Int32.MaxValue,
                IsHidden = server.IsHidden ?? true
            };
        }

        /// <summary>
        /// The servers to choose from, in sort order: those not hidden, and the one with the given
        /// Id even when it is hidden. An empty Id lists the hidden servers too.
        /// </summary>
        public static ObservableCollection<ServerViewModel> Create(IEnumerable<Server> servers, string currentServerId)
        {
            // A null currentServerId shows only servers that are not hidden. OrderBy is stable, so
            // equal priorities keep input order. For example, A (priority 2, IsHidden null) and B
            // (no priority, IsHidden false) with current Id "A" give A then B; with a null Id only
            // B is listed.
            return new ObservableCollection<ServerViewModel>(servers
                .Where(i => currentServerId == string.Empty || !(i.IsHidden ?? true) || (currentServerId != null && i.Id == currentServerId))
                .Select(Create)
                .OrderBy(i => i.SortPriority));
        }

        /// <summary>
        /// Passes a null cache, so the display name always falls back to the user/client text.
        /// </summary>
        public static LoginCredentialsViewModel Create(Login login, CryptoProvider authenticationDecryptor)
        {
            return Create(login, authenticationDecryptor, null);
        }

        /// <summary>
        /// Decrypts a stored login into credentials for the login screen. A null login returns
        /// null.
        /// </summary>
        public static LoginCredentialsViewModel Create(Login login, CryptoProvider authenticationDecryptor, CacheManagementSubsystem cache)
        {
            if (login == null)
            {
                return null;
            }

            // Each encrypted field is decrypted only when present; a null one stays null.
            string clientName = login.ClientName != null ? authenticationDecryptor.Decrypt(login.ClientName) : null;
            string userName = login.UserName != null ? authenticationDecryptor.Decrypt(login.UserName) : null;
            System.Security.SecureString securePassword = null;
            // An empty or missing password gives a null Password rather than an empty
            // SecureString.
            if (login.Password != null && login.Password.Length > 0)
            {
                // NetworkCredential reads the stored password as a plain string for Decrypt. A
                // second NetworkCredential then wraps the decrypted text and exposes it as a
                // SecureString.
                System.Net.NetworkCredential clear = new System.Net.NetworkCredential(string.Empty, login.Password);
                string passwordDecrypted = authenticationDecryptor.Decrypt(clear.Password);
                securePassword = new System.Net.NetworkCredential(string.Empty, passwordDecrypted).SecurePassword;
            }

            string refreshToken = login.RefreshToken != null ? authenticationDecryptor.Decrypt(login.RefreshToken) : null;
            var userId = login.UserId;
            string userDisplayName;
            // With a user Id, the display name is the cached user's DisplayName. A null cache or a
            // user without a name gives null here.
            if (!(userId is null))
            {
                userDisplayName = cache?.GetUser(userId).Name?.DisplayName;
            }
            else
            {
                userId = null;
                userDisplayName = null;
            }

            // A null display name falls back to "userName/clientName", e.g. "u1/c1". If both are
            // null, the concatenation yields "/".
            return new LoginCredentialsViewModel
            {
                UserId = userId,
                ClientName = clientName,
                UserName = userName,
                Password = securePassword,
                RefreshToken = refreshToken,
                LastLogin = login.LastLogin,
                RememberPassword = login.RememberPassword,
                RememberUserName = login.RememberUserName,
                DisplayName = userDisplayName ?? (userName + "/" + clientName),
            };
        }

        /// <summary>
        /// Runs createFunction once per item right away, because ToList ends the deferred Select.
        /// For example, passing CreateOrder over a list of InSyncOrderInfo gives a
        /// List&lt;OrderViewModel&gt; in the same order. A null sequence throws
        /// ArgumentNullException.
        /// </summary>
        public static List<TViewModel> Create<TItem, TViewModel>(IEnumerable<TItem> items, Func<TItem, TViewModel> createFunction)
        {
            return items.Select(i => createFunction(i)).ToList();
        }

        /// <summary>
        /// The same parameter1 goes to every call, such as one cache shared by all items.
        /// </summary>
        public static List<TViewModel> Create<TItem, TParam1, TViewModel>(IEnumerable<TItem> items, TParam1 parameter1, Func<TItem, TParam1, TViewModel> createFunction)
        {
            return items.Select(i => createFunction(i, parameter1)).ToList();
        }

        /// <summary>
        /// Fits overloads that take a record, a client and a cache, such as the
        /// ServiceResponseLocationData one; both extra arguments are the same for every item.
        /// </summary>
        public static List<TViewModel> Create<TItem, TParam1, TParam2, TViewModel>(IEnumerable<TItem> items, TParam1 parameter1, TParam2 parameter2, Func<TItem, TParam1, TParam2, TViewModel> createFunction)
        {
            return items.Select(i => createFunction(i, parameter1, parameter2)).ToList();
        }
    }
}
