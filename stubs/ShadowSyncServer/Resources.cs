// Stand-in for the ShadowSync server, which can't be had here: its resources. Users, the client
// and what hangs off them, patients, visits, orders, transcriptions, devices with their folders,
// dictations with their audio, tickets with attachments, and programs with their versions; what is
// posted or put is kept and served back.
using Solridex.Atom;
using Solridex.Core;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace ShadowSyncServer
{
    public partial class Server
    {
        private string ClientPath => store.Base.MakeRelativeUri(store.Client.Id).ToString();

        private string Path(Uri id) => store.Base.MakeRelativeUri(id).ToString();

        private Task<HttpResponseMessage> WithUser(Call call, Func<UserRecord, Task<HttpResponseMessage>> handle)
        {
            var user = store.FindUser(store.Url("Users/" + call["user"]));
            return user == null ? Task.FromResult(NotFound()) : handle(user);
        }

        private static Task<HttpResponseMessage> Found<T>(T item, Func<T, Task<HttpResponseMessage>> handle)
            where T : class
        {
            return item == null ? Task.FromResult(NotFound()) : handle(item);
        }

        #region Users

        private Entry UserEntry(UserRecord user)
        {
            var path = Path(user.User.Id);
            return Entry(user.User.Id, user.User.Name?.FullName ?? user.User.UserName, Model(user.User, "ClientUser"),
                Related("Client", ClientPath),
                Related("Document Types", path + "/DocumentTypes"),
                Related("Locations", path + "/Locations"),
                Related("Proxy Users", path + "/ProxyUsers"),
                Related("Dictations", path + "/Dictations"),
                Related("Tickets", "Tickets"),
                Related("User Settings", path + "/Settings"),
                Related("User Password", path + "/Password"),
                Related("Workflow Search", "Workflow/Search"),
                Related("Appointments", path + "/Appointments"),
                Related("Dictation Templates", path + "/DictationTemplates"),
                Related("Scheduling Resources", path + "/Resources"),
                Related("Contact Info", path + "/ContactInfo"));
        }

        private Task<HttpResponseMessage> GetUserAsync(Call call) => WithUser(call, user => AtomAsync(UserEntry(user)));

        /// <summary>
        /// The document types of the groups the user belongs to.
        /// </summary>
        private Task<HttpResponseMessage> GetUserDocumentTypesAsync(Call call) => WithUser(call, user =>
        {
            var ids = store.DocumentTypeGroups.Where(i => i.Users?.Contains(user.User.Id) == true).SelectMany(i => i.DocumentTypes ?? new List<Uri>()).ToList();
            return AtomAsync(Feed(call.Url, "Document Types", store.DocumentTypes.Where(i => ids.Contains(i.Id)).Select(DocumentTypeEntry)));
        });

        private Task<HttpResponseMessage> GetUserLocationsAsync(Call call) => WithUser(call, user =>
            AtomAsync(Feed(call.Url, "Locations", store.Locations.Where(i => user.Locations.Contains(i.Id)).Select(LocationEntry))));

        private Task<HttpResponseMessage> GetProxyUsersAsync(Call call) => WithUser(call, user =>
            AtomAsync(Feed(call.Url, "Proxy Users", store.Users.Where(i => user.ProxyUsers.Contains(i.User.Id)).Select(i => Entry(i.User.Id, i.User.Name?.FullName, Model(i.User, "ClientUser"))))));

        private Task<HttpResponseMessage> GetUserDictationsAsync(Call call) => WithUser(call, user =>
            AtomAsync(Feed(call.Url, "Dictations", store.Dictations.Where(i => i.Info.User == user.User.Id).Select(DictationEntry))));

        private Task<HttpResponseMessage> GetUserSettingsAsync(Call call) => WithUser(call, user =>
            AtomAsync(Entry(call.Url, "User Settings", Model(user.Settings, "ClientUserSettings"))));

        /// <summary>
        /// The new password as text; 400 with the reason when it breaks the client's password rules.
        /// </summary>
        private Task<HttpResponseMessage> PutPasswordAsync(Call call) => WithUser(call, async user =>
        {
            var password = await call.Request.Content.ReadAsStringAsync();
            var problem = CheckPassword(user, password);
            if (problem != null)
            {
                return Text(HttpStatusCode.BadRequest, problem);
            }
            user.Password = password;
            user.PasswordExpired = false;
            return Text(HttpStatusCode.OK, "Changed");
        });

        /// <summary>
        /// The visits scheduled for the user, and where to search appointments.
        /// </summary>
        private Task<HttpResponseMessage> GetAppointmentsAsync(Call call) => WithUser(call, user =>
            AtomAsync(Feed(call.Url, "Appointments", store.Visits.Where(i => user.Resources.Contains(i.ScheduleResource)).Select(VisitEntry),
                Related("Search", ClientPath + "/Artifacts/Search"))));

        private Task<HttpResponseMessage> GetDictationTemplatesAsync(Call call) => WithUser(call, user =>
            AtomAsync(Feed(call.Url, "Dictation Templates", store.Templates.Where(i => i.Info.User == user.User.Id).Select(TemplateEntry))));

        private Task<HttpResponseMessage> GetResourcesAsync(Call call) => WithUser(call, user =>
            AtomAsync(Feed(call.Url, "Scheduling Resources", store.Resources.Where(i => user.Resources.Contains(i.Id)).Select(i => Entry(i.Id, i.Name, Model(i, "Resource"))))));

        private Task<HttpResponseMessage> GetContactInfoAsync(Call call) => WithUser(call, user =>
            AtomAsync(Entry(call.Url, "Contact Info", Model(user.ContactInfo, "ContactInfo"), Related("Email Verification", Path(call.Url) + "/EmailVerification"))));

        /// <summary>
        /// The contact information as a bare model document; a changed e-mail address is unverified.
        /// </summary>
        private Task<HttpResponseMessage> PutContactInfoAsync(Call call) => WithUser(call, async user =>
        {
            ClientUserContactInfo contactInfo;
            using (var xmlReader = XmlReader.Create(new StringReader(await call.Request.Content.ReadAsStringAsync()), new XmlReaderSettings { Async = true }))
            {
                await xmlReader.MoveToContentAsync();
                contactInfo = await ((IXmlSerializer<ClientUserContactInfo>)modelSerializer).DeserializeAsync(xmlReader);
            }

            if (!string.Equals(contactInfo.Email, user.ContactInfo.Email, StringComparison.OrdinalIgnoreCase))
            {
                user.EmailVerification = "Unverified";
            }
            user.ContactInfo = contactInfo;
            return await AtomAsync(Entry(call.Url, "Contact Info", Model(user.ContactInfo, "ContactInfo")));
        });

        private Task<HttpResponseMessage> GetEmailVerificationAsync(Call call) => WithUser(call, user =>
            Task.FromResult(Text(HttpStatusCode.OK, user.EmailVerification)));

        /// <summary>
        /// "Send" asks for a verification message to the address, which is then pending.
        /// </summary>
        private Task<HttpResponseMessage> PutEmailVerificationAsync(Call call) => WithUser(call, async user =>
        {
            if (await call.Request.Content.ReadAsStringAsync() != "Send" || string.IsNullOrEmpty(user.ContactInfo.Email))
            {
                return Text(HttpStatusCode.BadRequest, "Only \"Send\" to an address on file is accepted");
            }
            user.EmailVerification = "Pending";
            return Text(HttpStatusCode.OK, user.EmailVerification);
        });

        #endregion

        #region Client

        private Task<HttpResponseMessage> GetClientAsync(Call call)
        {
            var path = ClientPath;
            return AtomAsync(Entry(store.Client.Id, store.Client.Name, Model(store.Client, "Client"),
                Related("Document Type Groups", path + "/DocumentTypeGroups"),
                Related("Document Type Locations", path + "/DocumentTypeLocations"),
                Related("Settings", path + "/Settings"),
                Related("Labels", path + "/Labels"),
                Related("Support Information", path + "/SupportInformation"),
                Related("Appointments Search", path + "/Artifacts/Search"),
                Related("Patients Search", path + "/Artifacts/Search"),
                Related("Password Complexity Settings", path + "/PasswordComplexitySettings"),
                Related("Transcriptions Search", "Workflow/Search"),
                Related("Document Templates Search", path + "/DocumentTemplates/Search"),
                Related("Header Configurations", path + "/HeaderConfigurations"),
                Related("Header Configuration Search", path + "/HeaderConfigurations/Search"),
                Related("Artifact Search", path + "/Artifacts/Search"),
                Related("Document Types", path + "/DocumentTypes"),
                Related("Users Default Document Types", path + "/UsersDefaultDocumentTypes"),
                Related("Locations", path + "/Locations")));
        }

        private Task<HttpResponseMessage> GetDocumentTypeGroupsAsync(Call call) =>
            AtomAsync(Feed(call.Url, "Document Type Groups", store.DocumentTypeGroups.Select((group, i) => Entry(new Uri(call.Url + "#" + (i + 1)), group.Name, Model(group, "DocumentTypeGroup")))));

        private Task<HttpResponseMessage> GetDocumentTypeLocationsAsync(Call call) =>
            AtomAsync(Feed(call.Url, "Document Type Locations", store.DocumentTypeLocations.Select((item, i) => Entry(new Uri(call.Url + "#" + (i + 1)), "Document Type Location", Model(item, "UriKeyValueConstruct")))));

        private Task<HttpResponseMessage> GetUsersDefaultDocumentTypesAsync(Call call) =>
            AtomAsync(Feed(call.Url, "Users Default Document Types", store.Users.Where(i => i.DefaultDocumentType != null).Select((user, i) =>
                Entry(new Uri(call.Url + "#" + (i + 1)), "User Default Document Type", Model(new UriKeyValueConstruct { Key = user.User.Id, Value = user.DefaultDocumentType }, "UriKeyValueConstruct")))));

        private Task<HttpResponseMessage> GetClientSettingsAsync(Call call) => AtomAsync(Entry(call.Url, "Settings", Model(store.ClientSettings, "ClientSettings")));

        private Task<HttpResponseMessage> GetClientLabelsAsync(Call call) => AtomAsync(Entry(call.Url, "Labels", Model(store.ClientLabels, "ClientLabels")));

        private Task<HttpResponseMessage> GetSupportInformationAsync(Call call) => AtomAsync(Entry(call.Url, "Support Information", Model(store.SupportInformation, "ClientSupportInformation")));

        private Task<HttpResponseMessage> GetPasswordComplexitySettingsAsync(Call call) => AtomAsync(Entry(call.Url, "Password Complexity Settings", Model(store.PasswordRules, "PasswordComplexitySettings")));

        private Task<HttpResponseMessage> GetDocumentTypesAsync(Call call) => AtomAsync(Feed(call.Url, "Document Types", store.DocumentTypes.Select(DocumentTypeEntry)));

        private Task<HttpResponseMessage> GetLocationsAsync(Call call) => AtomAsync(Feed(call.Url, "Locations", store.Locations.Select(LocationEntry)));

        private Entry DocumentTypeEntry(DocumentType documentType) => Entry(documentType.Id, documentType.Name, Model(documentType, "DocumentType"));

        private Entry LocationEntry(Location location) => Entry(location.Id, location.Name, Model(location, "Location"));

        private Entry HeaderConfigurationEntry(int index)
        {
            var url = store.Url("HeaderConfigurations/" + (index + 1));
            var configuration = store.HeaderConfigurations[index].Configuration;
            return Entry(url, configuration.Name, HeaderModel(configuration, "Configuration"), new Link(url, "alternate"));
        }

        private Task<HttpResponseMessage> GetHeaderConfigurationsAsync(Call call) =>
            AtomAsync(Feed(call.Url, "Header Configurations", store.HeaderConfigurations.Select((_, i) => HeaderConfigurationEntry(i))));

        private Task<HttpResponseMessage> GetHeaderConfigurationAsync(Call call)
        {
            var n = call.Number("n");
            return n >= 1 && n <= store.HeaderConfigurations.Count ? AtomAsync(HeaderConfigurationEntry(n - 1)) : Task.FromResult(NotFound());
        }

        private Entry TemplateEntry(TemplateRecord template)
        {
            var url = store.Url("DocumentTemplates/" + template.Number);
            return Entry(url, template.Title, Model(template.Info, "DocumentTemplate"),
                new Link(url, "alternate"),
                new Link(new Uri(url + "/Content"), "edit-media") { MediaType = template.MediaType });
        }

        private Task<HttpResponseMessage> GetDocumentTemplateAsync(Call call) =>
            Found(store.Templates.FirstOrDefault(i => i.Number == call.Number("n")), template => AtomAsync(TemplateEntry(template)));

        private Task<HttpResponseMessage> GetDocumentTemplateContentAsync(Call call) =>
            Found(store.Templates.FirstOrDefault(i => i.Number == call.Number("n")), template => Task.FromResult(Bytes(Encoding.UTF8.GetBytes(template.Content), template.MediaType)));

        #endregion

        #region Patients, visits and orders

        private Entry PatientEntry(Patient patient) => Entry(patient.Id, patient.Name?.FullName ?? patient.Code, Model(patient, "Patient"));

        private Entry VisitEntry(PatientVisit visit) => Entry(visit.Id, visit.Description ?? "Visit", Model(visit, "PatientVisit"),
            Related("Associates", Path(visit.Id) + "/Associates"),
            visit.Patient == null ? null : new Link(visit.Patient, "related", "Patient"));

        private Entry OrderEntry(PatientOrder order) => Entry(order.Id, order.Description ?? order.OrderNumber, Model(order, "PatientOrder"),
            order.Patient == null ? null : new Link(order.Patient, "related", "Patient"),
            order.Appointment == null ? null : new Link(order.Appointment, "related", "Patient Visit"));

        private Task<HttpResponseMessage> GetPatientAsync(Call call) => Found(store.Patients.FirstOrDefault(i => i.Id == call.Url), i => AtomAsync(PatientEntry(i)));

        private Task<HttpResponseMessage> GetVisitAsync(Call call) => Found(store.Visits.FirstOrDefault(i => i.Id == call.Url), i => AtomAsync(VisitEntry(i)));

        private Task<HttpResponseMessage> GetOrderAsync(Call call) => Found(store.Orders.FirstOrDefault(i => i.Id == call.Url), i => AtomAsync(OrderEntry(i)));

        private Task<HttpResponseMessage> GetVisitAssociatesAsync(Call call) =>
            Found(store.Visits.FirstOrDefault(i => i.Id == store.Url("Visits/" + call["n"])), visit =>
                AtomAsync(Feed(call.Url, "Associates", store.VisitAssociates[visit.Id].Select(i => Entry(i.Id, i.Name?.FullName, Model(i, "Associate"))))));

        #endregion

        #region Transcriptions

        private TranscriptionRecord FindTranscription(Call call) => store.Transcriptions.FirstOrDefault(i => i.Transcription.Id == call.Number("t"));

        /// <summary>
        /// The transcription with links to its documents (one per format it has, and XPS), associates,
        /// preliminary signatures, tags and comment.
        /// </summary>
        private Entry TranscriptionEntry(TranscriptionRecord record)
        {
            var path = "Transcriptions/" + record.Transcription.Id;
            var links = new List<Link> { new Link(store.Url(path), "alternate") };
            links.AddRange(record.Formats.Select((format, i) => Related(format.Title, path + "/Formats/" + (i + 1))));
            links.Add(Related(XpsTitle, path + "/Formats/Xps"));
            links.Add(Related("Associates", path + "/Associates"));
            links.Add(Related("Preliminary Signatures", path + "/Signatures"));
            links.Add(Related("Tags", path + "/Tags"));
            links.Add(Related("Comment", path + "/Comment"));
            return Entry(store.Url(path), record.Transcription.DocumentType ?? "Transcription", Model(record.Transcription, "Transcription"), links.ToArray());
        }

        private Task<HttpResponseMessage> GetTranscriptionAsync(Call call) => Found(FindTranscription(call), i => AtomAsync(TranscriptionEntry(i)));

        private Task<HttpResponseMessage> GetTranscriptionAssociatesAsync(Call call) => Found(FindTranscription(call), record =>
            AtomAsync(Feed(call.Url, "Associates", record.Associates.Select(i => Entry(i.Id, i.Name?.FullName, Model(i, "Associate"))))));

        private Task<HttpResponseMessage> GetTranscriptionSignaturesAsync(Call call) => Found(FindTranscription(call), record =>
            AtomAsync(Feed(call.Url, "Preliminary Signatures", record.Signatures.Select((signature, i) => Entry(new Uri(call.Url + "#" + (i + 1)), signature.Name, Model(signature, "Authentication"))))));

        private Task<HttpResponseMessage> GetTranscriptionTagsAsync(Call call) => Found(FindTranscription(call), record =>
            AtomAsync(Feed(call.Url, "Tags", record.Tags.Select(i => Entry(i.Id, i.Name, Model(i, "TranscriptionTag"))))));

        private Task<HttpResponseMessage> GetTranscriptionCommentAsync(Call call) => Found(FindTranscription(call), record =>
            Task.FromResult(Text(HttpStatusCode.OK, record.Transcription.Comment ?? string.Empty)));

        /// <summary>
        /// A document format: an entry whose content is the address of the file.
        /// </summary>
        private Task<HttpResponseMessage> GetTranscriptionFormatAsync(Call call) => Found(FindTranscription(call), record =>
        {
            var n = call.Number("f");
            return n >= 1 && n <= record.Formats.Count
                ? AtomAsync(Entry(call.Url, record.Formats[n - 1].Title, new ExternalContent(new Uri(call.Url + "/File"), record.Formats[n - 1].MediaType)))
                : Task.FromResult(NotFound());
        });

        private Task<HttpResponseMessage> GetTranscriptionFileAsync(Call call) => Found(FindTranscription(call), record =>
        {
            var n = call.Number("f");
            return Task.FromResult(n >= 1 && n <= record.Formats.Count ? Bytes(Encoding.UTF8.GetBytes(record.Formats[n - 1].Content), record.Formats[n - 1].MediaType) : NotFound());
        });

        #endregion

        #region Devices and dictations

        private DeviceRecord FindDevice(Call call) => store.Devices.FirstOrDefault(i => i.Number == call.Number("d"));

        private static IEnumerable<DeviceFolder> AllFolders(IEnumerable<DeviceFolder> folders) => folders.SelectMany(i => new[] { i }.Concat(AllFolders(i.Folders ?? new List<DeviceFolder>())));

        private DeviceFolder FindFolder(Call call) => AllFolders(store.Devices.SelectMany(i => i.Folders)).FirstOrDefault(i => i.Id == call.Number("f"));

        private Entry DeviceEntry(DeviceRecord record)
        {
            var path = "Devices/" + record.Number;
            record.Device.IsConfigured = record.Folders.Count > 0;
            record.Device.RootFolder = record.Folders.FirstOrDefault();
            return Entry(store.Url(path), record.Device.Identifier, Model(record.Device, "Device"),
                new Link(store.Url(path), "edit"),
                Related("Folders", path + "/Folders"),
                Related("Dictations", path + "/Dictations"));
        }

        private Entry FolderEntry(DeviceFolder folder)
        {
            var path = "Folders/" + folder.Id;
            return Entry(store.Url(path), folder.Name, Model(folder, "Folder"),
                Related("Folders", path + "/Folders"),
                Related("Options", path + "/Options"));
        }

        /// <summary>
        /// Finds the device by type and identifier (by identifier alone when no type is given), or
        /// registers it (201), and opens a session for it, whose key comes in the Solridex-Session
        /// header.
        /// </summary>
        private async Task<HttpResponseMessage> PostDeviceAsync(Call call)
        {
            var device = await ReadContentAsync<Device>(call.Request);
            var record = store.Devices.FirstOrDefault(i => (device.TypeId == null || i.Device.TypeId == device.TypeId) && i.Device.Identifier == device.Identifier);
            var statusCode = HttpStatusCode.OK;
            if (record == null)
            {
                record = new DeviceRecord { Number = store.NextNumber(), Device = device };
                store.Devices.Add(record);
                statusCode = HttpStatusCode.Created;
            }

            var key = NewKey();
            deviceSessions[key] = record;
            var response = await AtomAsync(DeviceEntry(record), statusCode, store.Url("Devices/" + record.Number));
            response.Headers.Add(SessionKeyHeaderName, key);
            return response;
        }

        private Task<HttpResponseMessage> GetDeviceAsync(Call call) => Found(FindDevice(call), record => AtomAsync(DeviceEntry(record)));

        private Task<HttpResponseMessage> PutDeviceAsync(Call call) => Found(FindDevice(call), async record =>
        {
            var device = await ReadContentAsync<Device>(call.Request);
            record.Device.ShowsDictationLog = device.ShowsDictationLog;
            record.Device.PrintsDictationLog = device.PrintsDictationLog;
            return await AtomAsync(DeviceEntry(record));
        });

        private Task<HttpResponseMessage> GetDeviceFoldersAsync(Call call) => Found(FindDevice(call), record => AtomAsync(Feed(call.Url, "Folders", record.Folders.Select(FolderEntry))));

        private Task<HttpResponseMessage> PostDeviceFolderAsync(Call call) => Found(FindDevice(call), async record => await AddFolderAsync(call, record.Folders));

        private Task<HttpResponseMessage> DeleteDeviceFoldersAsync(Call call) => Found(FindDevice(call), record =>
        {
            record.Folders.Clear();
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NoContent));
        });

        private Task<HttpResponseMessage> GetSubFoldersAsync(Call call) => Found(FindFolder(call), folder => AtomAsync(Feed(call.Url, "Folders", (folder.Folders ?? new List<DeviceFolder>()).Select(FolderEntry))));

        private Task<HttpResponseMessage> PostSubFolderAsync(Call call) => Found(FindFolder(call), async folder => await AddFolderAsync(call, folder.Folders ?? (folder.Folders = new List<DeviceFolder>())));

        private async Task<HttpResponseMessage> AddFolderAsync(Call call, List<DeviceFolder> folders)
        {
            var folder = await ReadContentAsync<DeviceFolder>(call.Request);
            folder.Id = store.NextNumber();
            folders.Add(folder);
            return await AtomAsync(FolderEntry(folder), HttpStatusCode.Created, store.Url("Folders/" + folder.Id));
        }

        private Task<HttpResponseMessage> PostFolderOptionAsync(Call call) => Found(FindFolder(call), async folder =>
        {
            var option = await ReadContentAsync<DeviceFolderConfigurationOption>(call.Request);
            (folder.Configurations ?? (folder.Configurations = new List<DeviceFolderConfigurationOption>())).Add(option);
            return await AtomAsync(Entry(new Uri(call.Url + "#" + folder.Configurations.Count), "Option", Model(option, "Option")), HttpStatusCode.Created);
        });

        private Entry DictationEntry(DictationRecord record)
        {
            var path = "Dictations/" + record.Info.Id;
            return Entry(store.Url(path), "Dictation", Model(record.Info, "Dictation"),
                new Link(store.Url(path + "/Audio"), "edit-media"),
                Related("Transcription", path + "/Transcription"));
        }

        /// <summary>
        /// Takes a dictation from a device; its audio follows with a PUT to the edit-media link.
        /// </summary>
        private Task<HttpResponseMessage> PostDictationAsync(Call call) => Found(FindDevice(call), async device =>
        {
            var info = await ReadContentAsync<DictationInfo>(call.Request);
            info.Id = store.NextNumber();
            info.ReceiptCode = info.ReceiptCode ?? "R" + info.Id;
            var record = new DictationRecord { Info = info };
            store.Dictations.Add(record);
            return await AtomAsync(DictationEntry(record), HttpStatusCode.Created, store.Url("Dictations/" + info.Id));
        });

        private Task<HttpResponseMessage> GetDictationAsync(Call call) => Found(store.Dictations.FirstOrDefault(i => i.Info.Id == call.Number("n")), record => AtomAsync(DictationEntry(record)));

        /// <summary>
        /// The audio of a dictation. With its audio a dictation goes into the workflow as a
        /// transcription.
        /// </summary>
        private Task<HttpResponseMessage> PutDictationAudioAsync(Call call) => Found(store.Dictations.FirstOrDefault(i => i.Info.Id == call.Number("n")), async record =>
        {
            record.Audio = await call.Request.Content.ReadAsByteArrayAsync();
            record.AudioType = call.Request.Content.Headers.ContentType?.ToString();
            if (record.Audio.Length == 0)
            {
                return Text(HttpStatusCode.BadRequest, "No audio");
            }
            if (record.TranscriptionId == null)
            {
                Transcribe(record);
            }
            return Text(HttpStatusCode.OK, "Stored");
        });

        private void Transcribe(DictationRecord record)
        {
            var info = record.Info;
            var visit = store.Visits.FirstOrDefault(i => i.Id == (info.PatientVisit ?? info.Appointment));
            var documentType = store.DocumentTypes.FirstOrDefault(i => i.Id == info.DocumentType);
            var transcription = new Transcription
            {
                Id = store.Transcriptions.Max(i => i.Transcription.Id ?? 0) + 1,
                DateDictated = info.DateDictated,
                AppointmentDate = info.AppointmentDate ?? visit?.AppointmentDate,
                User = store.FindUser(info.User)?.User,
                Location = store.Locations.FirstOrDefault(i => i.Id == info.Location),
                Patient = store.Patients.FirstOrDefault(i => visit != null ? i.Id == visit.Patient : i.Code == info.Patient),
                WorkType = documentType,
                DocumentType = documentType?.Name,
                ReceiptCode = info.ReceiptCode,
                Comment = info.Comment,
                IsStat = info.IsStat,
                Data = info.Data,
            };
            store.Transcriptions.Add(new TranscriptionRecord { Transcription = transcription });
            record.TranscriptionId = transcription.Id;

            if (visit != null)
            {
                visit.DictationCount = (visit.DictationCount ?? 0) + 1;
            }
        }

        /// <summary>
        /// Where the transcription of a dictation is: a temporary redirect to it once the audio is
        /// in, 404 before.
        /// </summary>
        private Task<HttpResponseMessage> GetDictationTranscriptionAsync(Call call) => Found(store.Dictations.FirstOrDefault(i => i.Info.Id == call.Number("n")), record =>
        {
            if (record.TranscriptionId == null)
            {
                return Task.FromResult(NotFound());
            }
            var response = new HttpResponseMessage(HttpStatusCode.TemporaryRedirect);
            response.Headers.Location = store.Url("Transcriptions/" + record.TranscriptionId);
            return Task.FromResult(response);
        });

        #endregion

        #region Tickets and notifications

        private TicketRecord FindTicket(Call call) => store.Tickets.FirstOrDefault(i => i.Ticket.Number == call.Number("n"));

        private Entry TicketEntry(TicketRecord record)
        {
            var path = "Tickets/" + record.Ticket.Number;
            return Entry(store.Url(path), "Ticket", Model(record.Ticket, "Ticket"),
                Related("Replies", path + "/Replies"),
                Related("Attachments", path + "/Attachments"));
        }

        private Entry AttachmentEntry(TicketRecord record, int index)
        {
            var url = store.Url("Tickets/" + record.Ticket.Number + "/Attachments/" + (index + 1));
            var attachment = record.Attachments[index];
            return Entry(url, attachment.Attachment.Name, Model(attachment.Attachment, "TicketAttachment"), new Link(url, "edit-media") { MediaType = attachment.MediaType });
        }

        private async Task<HttpResponseMessage> PostTicketAsync(Call call)
        {
            var ticket = await ReadContentAsync<Ticket>(call.Request);
            ticket.Number = store.NextNumber();
            ticket.DateOpened = DateTimeOffset.Now;
            ticket.Submitter = call.Principal.User?.User.Id;
            var record = new TicketRecord { Ticket = ticket };
            store.Tickets.Add(record);
            return await AtomAsync(TicketEntry(record), HttpStatusCode.Created, store.Url("Tickets/" + ticket.Number));
        }

        private Task<HttpResponseMessage> GetTicketAsync(Call call) => Found(FindTicket(call), record => AtomAsync(TicketEntry(record)));

        /// <summary>
        /// Replies come from the help desk; none are written here, so the feed holds none.
        /// </summary>
        private Task<HttpResponseMessage> GetTicketRepliesAsync(Call call) => Found(FindTicket(call), record => AtomAsync(Feed(call.Url, "Replies", new Entry[0])));

        private Task<HttpResponseMessage> GetTicketAttachmentsAsync(Call call) => Found(FindTicket(call), record =>
            AtomAsync(Feed(call.Url, "Attachments", record.Attachments.Select((_, i) => AttachmentEntry(record, i)))));

        /// <summary>
        /// An attachment named by the entry's title; its file follows with a PUT to the edit-media
        /// link.
        /// </summary>
        private Task<HttpResponseMessage> PostTicketAttachmentAsync(Call call) => Found(FindTicket(call), async record =>
        {
            var entry = await ReadEntryAsync(call.Request);
            record.Attachments.Add((new TicketAttachment { Name = (entry.Title as PlainText)?.Text }, null, null));
            var index = record.Attachments.Count - 1;
            return await AtomAsync(AttachmentEntry(record, index), HttpStatusCode.OK, store.Url("Tickets/" + record.Ticket.Number + "/Attachments/" + (index + 1)));
        });

        private Task<HttpResponseMessage> GetTicketAttachmentFileAsync(Call call) => Found(FindTicket(call), record =>
        {
            var n = call.Number("a");
            return Task.FromResult(n >= 1 && n <= record.Attachments.Count && record.Attachments[n - 1].Bytes != null
                ? Bytes(record.Attachments[n - 1].Bytes, record.Attachments[n - 1].MediaType)
                : NotFound());
        });

        private Task<HttpResponseMessage> PutTicketAttachmentFileAsync(Call call) => Found(FindTicket(call), async record =>
        {
            var n = call.Number("a");
            if (n < 1 || n > record.Attachments.Count)
            {
                return NotFound();
            }
            record.Attachments[n - 1] = (record.Attachments[n - 1].Attachment, await call.Request.Content.ReadAsByteArrayAsync(), call.Request.Content.Headers.ContentType?.ToString() ?? "application/octet-stream");
            return Text(HttpStatusCode.OK, "Stored");
        });

        private async Task<HttpResponseMessage> PostNotificationAsync(Call call)
        {
            store.Notifications.Add(await ReadContentAsync<Notification>(call.Request));
            return new HttpResponseMessage(HttpStatusCode.Accepted);
        }

        #endregion

        #region Programs

        /// <summary>
        /// A version as seen from a program that runs it: whether a later one is out, and whether
        /// it is below the version the program requires; its download address is the Download link.
        /// </summary>
        private Task<HttpResponseMessage> VersionAsync((int Id, Solridex.ShadowSync.Model.Program Program, string Required, List<ProgramVersion> Versions, List<string> Downloads) program, ProgramVersion version)
        {
            var latest = program.Versions.Max(i => new Version(i.VersionNumber));
            version.IsUpgradeAvailable = new Version(version.VersionNumber) < latest;
            version.IsUpgradeRequired = program.Required != null && new Version(version.VersionNumber) < new Version(program.Required);

            var path = "Program/" + program.Id;
            return AtomAsync(Entry(store.Url(path + "/Version/" + (program.Versions.IndexOf(version) + 1)), program.Program.Name + " " + version.VersionNumber, Model(version, "ProgramVersion"),
                Related("Program", path),
                Related("Download", program.Downloads[program.Versions.IndexOf(version)])));
        }

        private Task<HttpResponseMessage> GetProgramAsync(Call call)
        {
            var program = store.Programs.FirstOrDefault(i => i.Id == call.Number("p"));
            if (program.Program == null)
            {
                return Task.FromResult(NotFound());
            }

            var latest = program.Versions.OrderBy(i => new Version(i.VersionNumber)).Last();
            var path = "Program/" + program.Id;
            return AtomAsync(Entry(store.Url(path), program.Program.Name, Model(program.Program, "Program"),
                Related("Latest Version", path + "/Version/" + (program.Versions.IndexOf(latest) + 1))));
        }

        private Task<HttpResponseMessage> GetProgramVersionAsync(Call call)
        {
            var program = store.Programs.FirstOrDefault(i => i.Id == call.Number("p"));
            var n = call.Number("v");
            return program.Program != null && n >= 1 && n <= program.Versions.Count ? VersionAsync(program, program.Versions[n - 1]) : Task.FromResult(NotFound());
        }

        private Task<HttpResponseMessage> GetProgramVersionNumberAsync(Call call)
        {
            var program = store.Programs.FirstOrDefault(i => i.Id == call.Number("p"));
            var version = program.Versions?.FirstOrDefault(i => i.VersionNumber == call["number"]);
            return version != null ? VersionAsync(program, version) : Task.FromResult(NotFound());
        }

        #endregion
    }
}
