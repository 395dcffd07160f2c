/*
 * Builds the signed-in user's session from an OAuth session token. It fetches the user record,
 * then the client named by that record, and returns a failure result if the client is inactive.
 * Otherwise it fetches the remaining user and client data one call after another and builds view
 * models that link users, document types, groups and locations. It then writes login, client, user
 * and related records through the database subsystem before returning success. The method catches
 * nothing, so any exception from a fetch or a write leaves it unhandled, and the finally block
 * still records the stop trace.
 */
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.Tickets;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.InSync.Common;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Solridex.InSync
{
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
    {
        #region Startup Authentication
        /// <summary>
        /// Returns a Failure result only for an inactive client; any other problem surfaces as an
        /// exception. The same cancellation token is passed to every service call.
        /// </summary>
        private async Task<AuthenticationResult<UserSessionViewModel>> InitializeUserSessionAsync(OAuthSessionToken sessionToken, CancellationToken cancellationToken)
        {
            // Pairs with the Stop event in the finally block, so every exit is traced. That
            // includes the early Failure return and any thrown exception.
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(InitializeUserSessionAsync));

            try
            {
                // The user must be fetched first because every later user URL, including the
                // client URL, is read from this record.
                var getUser = this.serviceProxy.GetUserAsync(sessionToken, sessionToken.UserURL, cancellationToken);
                var user = await getUser;

                var getClient = this.serviceProxy.GetClientAsync(sessionToken, user.ClientURL, cancellationToken);
                var client = await getClient;

                // Comparing with true rejects any value other than true, so if the flag is
                // nullable, a null also counts as inactive. This return comes before any further
                // fetch or database write, so nothing is stored for an inactive client.
                if (client.Data.IsActive != true)
                {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Client is inactive: {client.Id}");
                    return new AuthenticationResult<UserSessionViewModel>.Failure($"Client, {client.Data.Name}, is inactive.");
                }

                // Each fetch is awaited before the next starts, so total time is the sum of all
                // the calls. If one throws, the rest are skipped and the database has not been
                // touched yet.
                var contactInfo = await this.serviceProxy.GetClientUserContactInfoAsync(sessionToken, user.ContactInfoURL, cancellationToken);
                var userSettings = await this.serviceProxy.GetUserSettingsAsync(sessionToken, user.SettingsURL, cancellationToken);
                var userAppointments = await this.serviceProxy.GetUserAppointmentsAsync(sessionToken, user.AppointmentsURL, cancellationToken);
                var userResources = await this.serviceProxy.GetUserResourcesAsync(sessionToken, user.ResourcesURL, cancellationToken);
                var userTemplates = await this.serviceProxy.GetDictationTemplatesAsync(sessionToken, user.DictationTemplatesURL, cancellationToken);
                var clientLabels = await this.serviceProxy.GetClientLabelsAsync(sessionToken, client.LabelsURL, cancellationToken);
                var clientSettings = await this.serviceProxy.GetClientSettingsAsync(sessionToken, client.SettingsURL, cancellationToken);
                var clientSupportInformation = await this.serviceProxy.GetClientSupportInformationAsync(sessionToken, client.SupportInformationURL, cancellationToken);
                var clientPasswordComplexitySettings = await this.serviceProxy.GetClientPasswordComplexitySettingsAsync(sessionToken, client.PasswordComplexitySettingsURL, cancellationToken);
                var proxyUsers = await this.serviceProxy.GetProxyUsersAsync(sessionToken, user.ProxyUsersURL, cancellationToken);
                var userDocumentTypes = await this.serviceProxy.GetDocumentTypesAsync(sessionToken, user.DocumentTypesURL, cancellationToken);
                // The same call serves two URLs. The user's document types feed the view models
                // and group building. The client-wide ones feed the location links and the
                // database.
                var clientDocumentTypes = await this.serviceProxy.GetDocumentTypesAsync(sessionToken, client.DocumentTypesURL, cancellationToken);
                var documentTypeGroups = await this.serviceProxy.GetDocumentTypeGroupsAsync(sessionToken, client.DocumentTypeGroupsURL, cancellationToken);
                var locations = await this.serviceProxy.GetLocationsAsync(sessionToken, user.LocationsURL, cancellationToken);
                var documentTypeLocations = await this.serviceProxy.GetDocumentTypeLocationsAsync(sessionToken, client.DocumentTypeLocationsURL, cancellationToken);
                var headerConfigurations = await this.serviceProxy.GetHeaderConfigurationsAsync(sessionToken, client.HeaderConfigurationsURL, cancellationToken);
                var usersDefaultDocumentTypes = await this.serviceProxy.GetUserDefaultDocumentTypesAsync(sessionToken, client.UsersDefaultDocumentTypesURL, cancellationToken);

                // The result is discarded. The same verification URL is later stored in the login
                // record.
                await this.serviceProxy.GetEmailVerificationAsync(sessionToken, contactInfo.EmailVerificationURL, cancellationToken);

                // These are the client's locations, fetched separately from the user's locations.
                // Only these are written to the database, while the user's locations go into the
                // view models.
                var clientLocations = await this.serviceProxy.GetLocationsAsync(sessionToken, client.LocationsUri, cancellationToken);

                var userVM = ViewModelFactory.Create(user, cacheManagement);
                var userSession = new UserSessionViewModel();
                
                userSession.SessionToken = sessionToken;
                userSession.User = userVM;
                // This is provisional: it is overwritten after the client code has been appended
                // to the display name.
                userSession.Name = userVM.Name.DisplayName;

                userSession.UserId = user.Id;
                userSession.UserName = user.Data.UserName;
                userSession.ClientId = client.Id;
                userSession.ClientCode = client.Data.Code;

                userVM.UserSettings = ViewModelFactory.Create(userSettings);

                // Only the Data part of each resource response is converted.
                var availableResources = ViewModelFactory.Create<Solridex.ShadowSync.Model.Resource, CacheManagementSubsystem, ScheduleResourceViewModel>(userResources.Select(i => i.Data), cacheManagement, ViewModelFactory.Create);
                userVM.AvailableResources = new ObservableCollection<ScheduleResourceViewModel>(availableResources);

                var templates = ViewModelFactory.Create<ServiceResponseTemplateData, DictationTemplateViewModel>(userTemplates, ViewModelFactory.Create);
                userVM.DictationTemplates = new ObservableCollection<DictationTemplateViewModel>(templates);

                var clientVM = ViewModelFactory.Create(client, cacheManagement);
                userVM.Client = clientVM;

                // Reads the name before appending, because userSession.User is userVM. For
                // example, display name "Name" and client code "C1" become "Name (C1)".
                userVM.Name.DisplayName = $"{userSession.User.Name.DisplayName} ({clientVM.Code})";
                userSession.Name = userVM.Name.DisplayName;

                clientVM.ClientLabels = ViewModelFactory.CreateLabelsViewModel(clientLabels);
                clientVM.ClientSettings = ViewModelFactory.Create(clientSettings);
                clientVM.ClientSupportInformation = ViewModelFactory.Create(clientSupportInformation);
                // If the complexity-settings response is null, the null-conditional passes null to
                // the factory.
                clientVM.ClientPasswordComplexitySettings = ViewModelFactory.Create(clientPasswordComplexitySettings?.Data);

                // This list is reused below both as the proxy user collection and as the pool of
                // users that document type groups are matched against.
                var availableUsers = ViewModelFactory.Create<ServiceResponseProxyUserData, ClientViewModel, CacheManagementSubsystem, UserViewModel>(proxyUsers, clientVM, cacheManagement, ViewModelFactory.Create);
                userVM.AvailableUsers = new ObservableCollection<UserViewModel>(availableUsers);

                var availableLocations = ViewModelFactory.Create<ServiceResponseLocationData, ClientViewModel, CacheManagementSubsystem, LocationViewModel>(locations, clientVM, cacheManagement, ViewModelFactory.Create);
                userVM.AvailableLocations = new ObservableCollection<LocationViewModel>(availableLocations);

                var availableUserDocTypes = ViewModelFactory.Create<ServiceResponseData<Solridex.ShadowSync.Model.DocumentType>, ClientViewModel, CacheManagementSubsystem, DocumentTypeViewModel>(userDocumentTypes, clientVM, cacheManagement, ViewModelFactory.Create);
                userVM.AvailableDocumentTypes = new ObservableCollection<DocumentTypeViewModel>(availableUserDocTypes);

                var availableClientDocTypes = ViewModelFactory.Create<ServiceResponseData<Solridex.ShadowSync.Model.DocumentType>, ClientViewModel, CacheManagementSubsystem, DocumentTypeViewModel>(clientDocumentTypes, clientVM, cacheManagement, ViewModelFactory.Create);

                // Groups are built from the user-level document types and the proxy users. Null
                // groups are dropped, as are groups whose user list or document type list is null
                // or empty. For example, a group with two users but no document types is removed.
                var availableDocTypeGroups = ViewModelFactory.Create<Solridex.ShadowSync.Model.DocumentTypeGroup, List<UserViewModel>, List<DocumentTypeViewModel>, DocumentTypeGroupViewModel>(documentTypeGroups.Select(i => i.Data), availableUsers, availableUserDocTypes, ViewModelFactory.Create)
                    .Where(i => i != null && (i.Users != null && i.DocumentTypes != null && i.Users.Count > 0 && i.DocumentTypes.Count > 0))
                    .ToList();

                clientVM.DocumentTypeGroups = new ObservableCollection<DocumentTypeGroupViewModel>(availableDocTypeGroups);

                // Prepares each proxy user for the group pass below.
                foreach (var availableUser in userVM.AvailableUsers)
                {
                    // skip the current user
                    if (ReferenceEquals(availableUser, userVM))
                    {
                        // Skips the entry that is the very same object as userVM, so the current
                        // user keeps the document types assigned earlier instead of getting an
                        // empty list.
                        continue;
                    }

                    // Every other proxy user starts with an empty document type list, which only
                    // the group loop fills.
                    availableUser.AvailableDocumentTypes = new ObservableCollection<DocumentTypeViewModel>();

                    //AVAILABLE LOCATIONS
                    availableUser.AvailableLocations = new ObservableCollection<LocationViewModel>(availableLocations);
                }

                // Gives each group member every document type of that group, deduplicated by Id.
                // For example, a type shared by two groups of the same user is added only once.
                foreach (var documentTypeGroup in availableDocTypeGroups)
                {
                    foreach (var groupUser in documentTypeGroup.Users)
                    {
                        foreach (var documentType in documentTypeGroup.DocumentTypes)
                        {
                            if (groupUser.AvailableDocumentTypes.All(i => i.Id != documentType.Id))
                            {
                                groupUser.AvailableDocumentTypes.Add(documentType);
                            }
                        }
                    }
                }

                // Attaches a location to client-level document types. Entries with a null document
                // type or location id are skipped, as are ids with no matching document type.
                foreach (var documentTypeLocation in documentTypeLocations)
                {
                    if (documentTypeLocation.DocumentTypeId != null && documentTypeLocation.LocationId != null)
                    {
                        var docType = availableClientDocTypes.FirstOrDefault(i => i.Id == documentTypeLocation.DocumentTypeId);
                        if (docType != null)
                        {
                            // The location is looked up among the user's locations, not the
                            // client's. A miss yields null, which clears the document type's
                            // location. If several entries name the same document type, the last
                            // one processed wins.
                            var location = availableLocations.FirstOrDefault(i => i.Id == documentTypeLocation.LocationId);
                            docType.Location = location;
                        }
                    }
                }

                // Starts persistence. Each record is updated in the database before it is linked
                // to another record.
                var login = ServiceProxyBridge.CreateLogin(user, userAppointments, client.HeaderConfigurationSearchURL, client.ArtifactSearchURL, contactInfo.EmailVerificationURL);
                this.databaseSubsystem.UpdateLogin(login);

                var client_aux = ServiceProxyBridge.CreateClient(client);
                this.databaseSubsystem.UpdateClient(client_aux);

                var settings = ServiceProxyBridge.CreateClientSettings(clientSettings);
                this.databaseSubsystem.UpdateClientSettings(settings);
                // Links the stored settings to the stored client.
                this.databaseSubsystem.SetClientSettingsForClient(client_aux, settings);

                var user_aux = ServiceProxyBridge.CreateUser(user);
                this.databaseSubsystem.UpdateUser(user_aux);
                this.databaseSubsystem.SetUserForLogin(login, user_aux);
                // Links the stored user to the login and to the client.
                this.databaseSubsystem.SetClientForUser(user_aux, client_aux);

                var labels = ServiceProxyBridge.CreateLabels(clientLabels);
                this.databaseSubsystem.UpdateLabels(labels);
                this.databaseSubsystem.SetLabelsForClient(client_aux, labels);

                var contactInfo_aux = ServiceProxyBridge.CreateContactInfo(contactInfo);
                this.databaseSubsystem.UpdateContactInfo(contactInfo_aux);
                this.databaseSubsystem.SetContactInfoForUser(user_aux, contactInfo_aux);

                // Select is deferred, so the conversions run only when the database subsystem
                // enumerates the sequence.
                var headerConfigurations_aux = headerConfigurations.Select(i => ServiceProxyBridge.CreateHeaderConfiguration(i));
                this.databaseSubsystem.SetHeaderConfigurationsForClient(client_aux, headerConfigurations_aux);

                // Only client-level document types are stored; the user-level list is not written
                // here.
                foreach (var clientDocumentType in clientDocumentTypes)
                {
                    var documentType = ServiceProxyBridge.CreateDocumentType(clientDocumentType);
                    this.databaseSubsystem.UpdateDocumentType(documentType);
                }

                // Maps each user id to its default document type id. ToDictionary throws if the
                // same UserId appears twice.
                var documentTypes = usersDefaultDocumentTypes.ToDictionary(i => i.UserId, i => i.DocumentTypeId);

                // Every proxy user either gets its default document type set or has any stored
                // default removed. Users without an entry therefore lose a previous default.
                foreach (var item in proxyUsers)
                {
                    var userProxy = item.Id;

                    if (documentTypes.TryGetValue(userProxy, out var defaultDoc))
                    {
                        this.databaseSubsystem.SetDocumentTypeForUser(userProxy, defaultDoc);
                    }
                    else
                    {
                        this.databaseSubsystem.UnsetDocumentTypeForUser(userProxy);
                    }
                }

                // Stores the client's own locations, again through a deferred Select.
                this.databaseSubsystem.SetLocationsForClient(client_aux, clientLocations.Select(cl => ServiceProxyBridge.CreateLocation(cl)));

                // The default location comes from the client settings, not from the user.
                var defaultLocation = clientSettings.Content.DefaultLocation;
                // The object cast makes this a reference null check that bypasses any overloaded
                // equality operator. The lookup reads the locations just stored for the client; if
                // it fails, the user's location is left unchanged.
                if ((object)defaultLocation != null && this.databaseSubsystem.TryGetLocation(defaultLocation, out var location_aux))
                {
                    this.databaseSubsystem.SetLocationForUser(userVM.Id, location_aux.Id);
                }

                // Success carries the session object whose user view model was completed above.
                return new AuthenticationResult<UserSessionViewModel>.Success(userSession);
            }
            finally
            {
                // Runs on every exit, matching the Start event.
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        #endregion
    }
}
