/*
 * The partial App class works out the folders the client uses on disk, builds the recording
 * screen's demographics and orders area from a header configuration, fetches that configuration
 * through the service proxy, and handles several UI callbacks for failures, starting dictation and
 * editing PACS field mappings. Every data folder sits under ApplicationDataPath, which joins a
 * configurable special folder, two fixed folder names and the current server's host name, so those
 * getters need a server with a host name. BuildDemographicsPanel clears the demographics grid and
 * sorts each configured control into patient or visit lists. It then lays the lists out with the
 * two Place helpers and calls BuildOrdersGrid when the search target is "Order". The PACS handlers
 * wrap each action in trace start and stop events and turn exceptions into a traced, tracked error
 * message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Common;
using Solridex.InSync.HeaderConfigurations;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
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
using Solridex.InSync.Windows.Home.ViewModels;
using Solridex.Veracode.Cleansers;
using Solridex.WpfPatterns.AttachedProperties;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using FontStyles = System.Windows.FontStyles;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Thickness = System.Windows.Thickness;
using TraceEventType = System.Diagnostics.TraceEventType;
using BindingBase = System.Windows.Data.BindingBase;
using HeaderModel = Solridex.Model.HeaderConfiguration;

namespace Solridex.InSync
{
    public partial class App : Application, IArchiveManagementSink, ICacheManagementSink, IDeviceManagementSink, IAudioPlayerSubsystemListenerSink, IFootPedalSubsystemSink, IHomeControllerSink, IJobSubsystemListener, INetworkSubsystemListener, IOperationSubsystemSink, IPACSSubsystemListenerSink, IPreferencesListenerSink, ISessionListenerSink, IUploadListenerSink, IUploadManagementSink, IMicrophoneManagementSubsystemListenerSink, IPreferencesSink, ISystemTrayManagementSink, ITicketSubsystemSink, IVersionSubsystemSink, IWindowsHookSink
    {
        #region public properties

        /// <summary>
        /// Each read joins the per-server data path with CacheFolder and calls CreateDirectory,
        /// which does nothing when the folder already exists, so the folder is created on first
        /// use. When no server host name is set, the read throws InvalidOperationException through
        /// ApplicationDataPath.
        /// </summary>
        public string CacheFolderPath
        {
            get
            {
                var path = Path.Combine(ApplicationDataPath, CacheFolder);
                Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Same pattern as CacheFolderPath, with RecordingFolder: each read creates the folder if
        /// it is missing and depends on the current server's host name.
        /// </summary>
        public string RecordingFolderPath
        {
            get
            {
                var path = Path.Combine(ApplicationDataPath, RecordingFolder);
                Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Same pattern as CacheFolderPath, with UploadFolder under the current server's data path.
        /// </summary>
        public string UploadFolderPath
        {
            get
            {
                var path = Path.Combine(ApplicationDataPath, UploadFolder);
                Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Same pattern as CacheFolderPath, with ArchiveFolder under the current server's data
        /// path.
        /// </summary>
        public string ArchiveFolderPath
        {
            get
            {
                var path = Path.Combine(ApplicationDataPath, ArchiveFolder);
                Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Returns the backup file path of the first InSyncTraceListener attached to traceSource,
        /// or null when none is attached; unlike LogFilePath it does not flush the listener first.
        /// </summary>
        public string BackupLogFilePath
        {
            get
            {
                foreach (var listener in traceSource.Listeners)
                {
                    if (listener is InSyncTraceListener inSyncTraceListener)
                    {
                        return inSyncTraceListener.BackupTraceFilePath;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Same pattern as CacheFolderPath, with DictationsFolder under the current server's data
        /// path.
        /// </summary>
        public string DictationsFolderPath
        {
            get
            {
                var path = Path.Combine(ApplicationDataPath, DictationsFolder);
                Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Directory of the executing assembly, passed through the FilePathCleanser check; unlike
        /// the data folders it does not depend on the selected server and creates nothing.
        /// </summary>
        public string ApplicationPath
        {
            get
            {
                return FilePathCleanser.AssertNuanceSafe(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            }
        }

        /// <summary>
        /// Same pattern as CacheFolderPath, with TempFolder under the current server's data path.
        /// </summary>
        public string TempFolderPath
        {
            get
            {
                var path = Path.Combine(ApplicationDataPath, TempFolder);
                Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Flushes the first InSyncTraceListener before reporting its current file, so buffered
        /// trace lines are on disk when a caller reads or copies that file; null when no such
        /// listener is attached.
        /// </summary>
        public string LogFilePath
        {
            get
            {
                foreach (var listener in traceSource.Listeners)
                {
                    if (listener is InSyncTraceListener inSyncTraceListener)
                    {
                        inSyncTraceListener.Flush();
                        return inSyncTraceListener.CurrentTraceFilePath;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Only builds the path: no directory is created here, unlike the folder getters, but it
        /// still throws through ApplicationDataPath when the server has no host name.
        /// </summary>
        public string DatabaseFilePath
        {
            get
            {
                return Path.Combine(ApplicationDataPath, DatabaseFileName);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Reads the ApplicationDataPath setting as an Environment.SpecialFolder name, ignoring
        /// case, so "commondocuments" and "CommonDocuments" both work; Enum.TryParse also accepts a
        /// numeric string. A null setting or one that does not parse falls back to CommonDocuments.
        /// </summary>
        private string RootApplicationDataPath
        {
            get
            {
                Environment.SpecialFolder specialFolder;

                if (Settings.Default.ApplicationDataPath == null)
                {
                    specialFolder = Environment.SpecialFolder.CommonDocuments;
                }
                else if (!Enum.TryParse(Settings.Default.ApplicationDataPath, true, out specialFolder))
                {
                    specialFolder = Environment.SpecialFolder.CommonDocuments;
                }

                // The result has the form <special folder>\<SolridexFolder>\<InSyncFolder>. For
                // example, with CommonDocuments this gives the common Documents folder followed by
                // those two names.
                return FilePathCleanser.AssertNuanceSafe(Path.Combine(Environment.GetFolderPath(specialFolder), SolridexFolder, InSyncFolder));
            }
        }

        /// <summary>
        /// Appends the current server's host name to the root path, so each server gets its own set
        /// of cache, upload, recording, archive, temp and dictation folders and its own database
        /// file. A missing server or a blank host name throws InvalidOperationException, so no path
        /// is resolved without that host name segment.
        /// </summary>
        private string ApplicationDataPath
        {
            get
            {
                string hostname = FilePathCleanser.AssertNuanceSafe(connectionSettingsSubsystem.CurrentServer?.HostName);
                
                if (string.IsNullOrWhiteSpace(hostname))
                {
                    throw new InvalidOperationException("Invalid hostname");
                }
                return Path.Combine(this.RootApplicationDataPath, hostname);
            }
        }

        /// <summary>
        /// Gathers the ids for the lookup from the session's client and the dictation's author,
        /// document type and location; any of the last three is null when the dictation lacks it.
        /// The result is null when the login has no header configuration search URL.
        /// </summary>
        private async Task<Solridex.InSync.Subsystems.Database.Entities.HeaderConfiguration> GetDictationHeaderConfigurationAsync(RecordedDictationViewModel currentDictation, UserSessionViewModel session, CancellationToken cancellationToken)
        {
            var client = this.databaseSubsystem.GetClient(session);

            var headerConfiguration = await this.FindHeaderConfigurationAsync(
                client.Id,
                currentDictation.User?.Id,
                currentDictation.DocumentType?.Id,
                currentDictation.Location?.Id,
                serviceProxy, 
                session, 
                cancellationToken);
            return headerConfiguration;
        }

        /// <summary>
        /// Row 0 of gridDemographics holds a patient sub-grid and row 1 a patient-visit sub-grid,
        /// and a third star-height row is added when the orders grid is shown. Returns without
        /// changes when the home window chain is not available, and returns after clearing the grid
        /// when the configuration lists no controls. When applyAgeToPatientControls is true, the
        /// PatientVisit age field moves into the patient section.
        /// </summary>
        private void BuildDemographicsPanel(HeaderModel.Configuration configuration, Labels clientLabels, bool applyAgeToPatientControls)
        {
            var demographicConfiguration = configuration.Demographics;
            var gridDemographics = this.homeWindow?.recordingControl?.recordingDetailControl?.gridDemographics;
            if (gridDemographics == null)
            {
                return;
            }

            var patientControls = new List<Tuple<System.Windows.Controls.Label, System.Windows.Controls.Control>>();
            var patientVisitControls = new List<Tuple<System.Windows.Controls.Label, System.Windows.Controls.Control>>();
            
            // Clearing the children and both definition collections first lets the method be
            // called again for a new configuration without stacking old rows and controls on top
            // of new ones.
            gridDemographics.Children.Clear();
            gridDemographics.RowDefinitions.Clear();
            gridDemographics.ColumnDefinitions.Clear();

            // With no controls the grid stays empty, and neither the orders columns nor the orders
            // container visibility is updated on this path.
            if (demographicConfiguration.Controls == null)
            {
                return;
            }

            gridDemographics.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridDemographics.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridDemographics.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Places a bold dark-blue heading on the given grid at a row and column, spanning
            // colspan columns; it returns the label, though the callers below do not use it.
            Func<Grid, string, int, int, int, System.Windows.Controls.Label> addHeader = (targetGrid, headerText, row, column, colspan) =>
            {
                var headerLabel = new System.Windows.Controls.Label
                {
                    FontSize = 14,
                    FontWeight = FontWeights.Bold,
                    Foreground = Brushes.DarkBlue,
                    Content = headerText
                };
                Grid.SetRow(headerLabel, row);
                Grid.SetColumn(headerLabel, column);
                Grid.SetColumnSpan(headerLabel, colspan);
                targetGrid.Children.Add(headerLabel);
                return headerLabel;
            };

            var hashVisitor = new HeaderModel.FieldVisitors.StringHashFieldVisitor();
            // The label visitor receives the client's labels together with a DefaultHeaderLabels
            // instance when it builds each field's caption binding.
            var labelBindingFieldVisitor = new LabelBindingFieldVisitor(clientLabels, new DefaultHeaderLabels());
            var textDataFieldVisitor = new TextDataFieldVisitor();
            var dateDataFieldVisitor = new DateDataFieldVisitor();
            var timeDataFieldVisitor = new TimeDataFieldVisitor();
            var momentDataFieldVisitor = new MomentDataFieldVisitor();

            foreach (var demographicsControl in demographicConfiguration.Controls)
            {
                var field = demographicsControl.Field;

                var label = new System.Windows.Controls.Label
                {
                    FontStyle = FontStyles.Italic,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 0, 8, 0),
                    Padding = new Thickness(0)
                };
                // The caption is bound rather than set directly, using the binding the label
                // visitor returns for this field and control.
                label.SetBinding(System.Windows.Controls.Label.ContentProperty, field.ApplyVisitor<BindingBase, HeaderModel.Demographics.DemographicControl>(labelBindingFieldVisitor, demographicsControl));
                
                System.Windows.Controls.Control control;
                // Picks the visitor that builds the editing control from the declared data type.
                // An unknown data type, or a visitor that returns null, yields no control, and the
                // field is then skipped entirely, label included.
                switch (demographicsControl.DataType)
                {
                    case HeaderModel.FieldDataType.Text:
                        control = demographicsControl.Field.ApplyVisitor<System.Windows.Controls.Control, HeaderModel.Demographics.DemographicControl>(textDataFieldVisitor, demographicsControl);
                        break;
                    case HeaderModel.FieldDataType.Date:
                        control = demographicsControl.Field.ApplyVisitor<System.Windows.Controls.Control, HeaderModel.Demographics.DemographicControl>(dateDataFieldVisitor, demographicsControl);
                        break;
                    case HeaderModel.FieldDataType.Time:
                        control = demographicsControl.Field.ApplyVisitor<System.Windows.Controls.Control, HeaderModel.Demographics.DemographicControl>(timeDataFieldVisitor, demographicsControl);
                        break;
                    case HeaderModel.FieldDataType.Momental:
                        control = demographicsControl.Field.ApplyVisitor<System.Windows.Controls.Control, HeaderModel.Demographics.DemographicControl>(momentDataFieldVisitor, demographicsControl);
                        break;
                    default:
                        control = null;
                        break;
                }

                if (control == null)
                {
                    continue;
                }

                // Sources are matched case-sensitively: "Patient" goes to the patient section and
                // "PatientVisit" to the visit section, while "Header" and any other source are
                // dropped.
                switch (field.Source)
                {
                    case "Header":
                        continue;
                    case "Patient":
                        patientControls.Add(Tuple.Create(label, control));
                        break;
                    case "PatientVisit":
                        // Equality is checked against the field built by ToField() for PatientAge;
                        // only that field can be moved into the patient section, and only when the
                        // flag is set.
                        if (field.Equals(HeaderModel.Fields.PatientVisitField.PatientAge.ToField()) && applyAgeToPatientControls)
                        {
                            patientControls.Add(Tuple.Create(label, control));
                        }
                        else
                        {
                            patientVisitControls.Add(Tuple.Create(label, control));
                        }
                        break;
                    default:
                        continue;
                }
            }

            // The orders grid appears only when the search target is exactly "Order". This also
            // widens the visit sub-grid from one label/value pair per row to two.
            var orderSearchConfiguration = configuration.ArtifactSearching;
            var includeOrderGrid = orderSearchConfiguration.Target == "Order";

            // Auto-width label columns alternate with star-width value columns, giving three
            // label/value pairs per row; this matches the fixed count of three used by
            // PlacePatientControls.
            var patientGrid = new Grid();
            patientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            patientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            patientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            patientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            patientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            patientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetRow(patientGrid, 0);
            Grid.SetColumn(patientGrid, 0);
            gridDemographics.Children.Add(patientGrid);

            patientGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The heading sits in row 0 across the first three columns; the client's caption is
            // used when present, otherwise "Patient".
            addHeader(patientGrid, clientLabels.Patient ?? "Patient", 0, 0, 3);
            PlacePatientControls(patientControls, patientGrid);

            // The visit grid has two columns (one pair) without orders and four columns (two
            // pairs) with orders; PlacePatientVisitControls derives its pairs per row from this
            // count.
            var patientVisitGrid = new Grid();
            patientVisitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            patientVisitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            if (includeOrderGrid)
            {
                patientVisitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                patientVisitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            Grid.SetRow(patientVisitGrid, 1);
            Grid.SetColumn(patientVisitGrid, 0);
            gridDemographics.Children.Add(patientVisitGrid);

            patientVisitGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The heading spans every column of the visit grid, whether there are two or four.
            addHeader(patientVisitGrid, clientLabels.Appointment ?? "Appointment", 0, 0, patientVisitGrid.ColumnDefinitions.Count());
            this.PlacePatientVisitControls(patientVisitControls, patientVisitGrid);

            var ordersDataGrid = this.homeWindow.recordingControl.recordingDetailControl.dataGridOrders;
            // Plain member access works here because gridDemographics was found through the same
            // window and control chain, and the method returned earlier if that chain was missing.
            var ordersContainer = this.homeWindow.recordingControl.recordingDetailControl.dataGridOrdersContainer; 
            if (includeOrderGrid)
            {
                // The columns are rebuilt before the container is made visible, and the
                // star-height row lets the orders area take the remaining height below the two
                // sub-grids.
                this.BuildOrdersGrid(orderSearchConfiguration, clientLabels);
                ordersContainer.Visibility = Visibility.Visible;
                gridDemographics.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                var ordersLabel = this.homeWindow?.recordingControl?.recordingDetailControl?.dataGridOrdersLabel;
                ordersLabel.Content = clientLabels.Orders ?? "Orders";
                Grid.SetColumnSpan(ordersLabel, 4);
            }
            else
            {
                // Collapsed rather than hidden, so the orders area takes no layout space when
                // order searching is off.
                ordersContainer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fills the grid with three label/control pairs per row, starting at row 1 below the
        /// heading. Pair n lands in row 1 + n / 3, with its label in column 2 * (n % 3) and its
        /// control one column to the right. For example, the fifth pair (n = 4) goes to row 2,
        /// columns 2 and 3. A new auto-height row is added only when a row starts, so an empty list
        /// adds no rows.
        /// </summary>
        private static void PlacePatientControls(List<Tuple<System.Windows.Controls.Label, System.Windows.Controls.Control>> patientControls, Grid patientGrid)
        {
            var columnOfPatientGrid = 0;
            var rowOfPatientGrid = 1;
            foreach (var patientControlPair in patientControls)
            {
                if (columnOfPatientGrid == 0)
                {
                    patientGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                var patientControlNameLabel = patientControlPair.Item1;
                var patientControl = patientControlPair.Item2;

                Grid.SetRow(patientControlNameLabel, rowOfPatientGrid);
                Grid.SetColumn(patientControlNameLabel, columnOfPatientGrid * 2);
                patientGrid.Children.Add(patientControlNameLabel);
                Grid.SetRow(patientControl, rowOfPatientGrid);
                Grid.SetColumn(patientControl, columnOfPatientGrid * 2 + 1);
                patientGrid.Children.Add(patientControl);

                // Wraps to the next row after the third pair, matching the six columns set up by
                // BuildDemographicsPanel.
                if (++columnOfPatientGrid == 3)
                {
                    rowOfPatientGrid++;
                    columnOfPatientGrid = 0;
                }
            }
        }
        
        /// <summary>
        /// Uses the same layout as PlacePatientControls, but the pairs per row come from the grid's
        /// column count divided by two: two columns give one pair per row and four give two. For
        /// example, with four columns the third pair (index 2) lands in row 2, columns 0 and 1.
        /// </summary>
        private void PlacePatientVisitControls(List<Tuple<System.Windows.Controls.Label, System.Windows.Controls.Control>> controls, Grid grid)
        {
            var columnCountOfGrid = grid.ColumnDefinitions.Count() / 2;
            var rowOfPatientGrid = 1;
            var columnOfPatientGrid = 0;
            foreach (var controlPair in controls)
            {
                if (columnOfPatientGrid == 0)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                var controlNameLabel = controlPair.Item1;
                var control = controlPair.Item2;

                Grid.SetRow(controlNameLabel, rowOfPatientGrid);
                Grid.SetColumn(controlNameLabel, columnOfPatientGrid * 2);
                grid.Children.Add(controlNameLabel);
                Grid.SetRow(control, rowOfPatientGrid);
                Grid.SetColumn(control, columnOfPatientGrid * 2 + 1);
                grid.Children.Add(control);

                if (++columnOfPatientGrid == columnCountOfGrid)
                {
                    rowOfPatientGrid++;
                    columnOfPatientGrid = 0;
                }
            }
        }

        /// <summary>
        /// Empties the demographics grid the same way BuildDemographicsPanel does before a rebuild,
        /// and does nothing when the home window chain is unavailable. The orders grid and its
        /// container are left as they are.
        /// </summary>
        private void DestructDemographicsPanel()
        {
            var gridDemographics = this.homeWindow?.recordingControl?.recordingDetailControl?.gridDemographics;
            if (gridDemographics == null)
            {
                return;
            }

            gridDemographics.Children.Clear();
            gridDemographics.RowDefinitions.Clear();
            gridDemographics.ColumnDefinitions.Clear();
        }

        /// <summary>
        /// Replaces the orders DataGrid's columns with one read-only text column per configured
        /// search column. The header text comes from the label visitor, which also receives the
        /// column's own label, and the binding comes from the order binding visitor. A column whose
        /// field yields no binding is left out.
        /// </summary>
        private void BuildOrdersGrid(Solridex.Model.HeaderConfiguration.Searching.SearchingConfiguration searchConfiguration, Labels clientLabels)
        {
            var ordersGrid = this.homeWindow.recordingControl.recordingDetailControl.dataGridOrders;

            var labelFieldVisitor = new InSyncLabelFieldVisitor(clientLabels);
            var bindingDataFieldVisitor = new OrderBindingDataFieldVisitor();
            var hashFieldVisitor = new HeaderModel.FieldVisitors.StringHashFieldVisitor();
            ordersGrid.Columns.Clear();
            foreach (var column in searchConfiguration.Columns)
            {
                var headerText = column.Field.ApplyVisitor<string, string>(labelFieldVisitor, column.Label);
                var bindingString = column.Field.ApplyVisitor<BindingBase>(bindingDataFieldVisitor);

                if (bindingString != null)
                {
                    var columnControl = new DataGridTextColumn
                    {
                        IsReadOnly = true,
                        Binding = bindingString,
                        Header = headerText,
                    };
                    // Stores the string the hash visitor produces for the column's field on the
                    // column through the Tag attached text property, so each column carries a
                    // value derived from its field.
                    Tag.SetText(columnControl, column.Field.ApplyVisitor<string>(hashFieldVisitor));
                    ordersGrid.Columns.Add(columnControl);
                }
            }
        }

        /// <summary>
        /// Asks the server for the header configuration matching a client, user, document type and
        /// location, using the search URL stored on the session's login. Only the first container
        /// returned is used, and an empty result throws. A system configuration answer is replaced
        /// by a default configuration built locally from the client's labels; any other container
        /// is converted through ServiceProxyBridge.
        /// </summary>
        private async Task<Subsystems.Database.Entities.HeaderConfiguration> FindHeaderConfigurationAsync(Uri clientId, Uri authorId, Uri documentTypeId, Uri locationId, ServiceProxy.ServiceProxy proxy, UserSessionViewModel session, CancellationToken cancellationToken)
        {

            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(FindHeaderConfigurationAsync));

            try
            {
                // Any id found in Uris is sent as a null criterion instead of its value; the four
                // ids are checked independently.
                if (Uris.Contains(documentTypeId))
                {
                    documentTypeId = null;
                }

                if (Uris.Contains(authorId))
                {
                    authorId = null;
                }

                if (Uris.Contains(clientId))
                {
                    clientId = null;
                }

                if (Uris.Contains(locationId))
                {
                    locationId = null;
                }

                var token = session.SessionToken;

                var login = this.databaseSubsystem.GetLogin(session);
                var searchUrl = login?.HeaderConfigurationSearchURL;
                // A missing search URL is traced as a warning and returns null rather than
                // throwing, so callers must handle a null configuration.
                if (searchUrl == null)
                {
                    this.traceSource.TraceEvent(TraceEventType.Warning, 0, "User did not have a Header Configuration Search URL");
                    return null;
                }

                var criteria = new Solridex.Model.HeaderConfiguration.SelectionCriteria
                {
                    Client = clientId,
                    User = authorId,
                    DocumentType = documentTypeId,
                    Location = locationId,
                };

                // FirstOrDefault keeps only the first container the server returns; a response
                // with no containers throws InvalidOperationException.
                var container = (await proxy.PostClientHeaderConfigurationSearchAsync(criteria, searchUrl, token, cancellationToken)).FirstOrDefault();
                if (container == null)
                {
                    throw new InvalidOperationException("Invalid Header Configuration");
                }

                // When the server returns the system configuration, a local default with
                // DefaultInSyncConfigurationId and the client's labels is returned instead. The
                // label lookup uses clientId after the Uris check above, so it may be null here.
                if (container.Id == HeaderConfigurationFactory.SystemHeaderConfigurationId)
                {
                    if (this.databaseSubsystem.TryGetLabelsForClient(clientId, out var clientLabels))
                    {
                        return new Subsystems.Database.Entities.HeaderConfiguration
                        {
                            Id = HeaderConfigurationFactory.DefaultInSyncConfigurationId,
                            Configuration = HeaderConfigurationFactory.CreateDefaultInSyncHeaderConfiguration(clientLabels),
                        };
                    }

                    // Reached when no labels are stored for the client, so no default
                    // configuration can be built.
                    throw new InvalidOperationException("Unable to get labels for client");
                }

                return ServiceProxyBridge.CreateHeaderConfiguration(container);
            }
            finally
            {
                // Stop is traced in finally, so start and stop stay paired on the normal return,
                // the null return and both throw paths.
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        #endregion

        #region IPreferencesListenerSink

        /// <summary>
        /// Each preference failure handler only shows an error box through DisplayMessage with the
        /// hand icon; none of them traces the failure.
        /// </summary>
        private void OnSaveOptionsFailed()
        {
            DisplayMessage("An error occurred while saving options.", "Save Error", MessageBoxImage.Hand);
        }

        private void OnCancelOptionsFailed()
        {
            DisplayMessage("An error occurred while cancelling options.", "Load error", MessageBoxImage.Hand);
        }

        private void OnLoadDictationLogFailed()
        {
            DisplayMessage("An error occurred while loading the dictation log.", "Load error", MessageBoxImage.Hand);
        }

        #endregion

        #region ISessionListenerSink

        /// <summary>
        /// Unlike the other failure handlers, this one traces the full exception at Error level
        /// before showing the message.
        /// </summary>
        private void OnUserSessionAttachFailed(Exception e)
        {
            traceSource.TraceEvent(TraceEventType.Error, 0, $"Error in {nameof(OnUserSessionAttachFailed)}: {e}");
            DisplayMessage("An error occurred changing user session.", "Load error", MessageBoxImage.Hand);
        }

        #endregion

        private void OnOpenWebsiteFailed()
        {
            DisplayMessage("An error occurred while opening the website.", "Open Website Error", MessageBoxImage.Hand);
        }

        #region IHomeControllerSink

        private void OnUpdateWindowFailed()
        {
            DisplayMessage("An error occurred while updating the window.", "Update Error", MessageBoxImage.Hand);
        }

        /// <summary>
        /// Starts dictation only when the home window and its controller view model both exist;
        /// otherwise it just records the trace pair. Exceptions are not caught here, so they reach
        /// the caller after Stop is traced.
        /// </summary>
        private async Task OnStartDictationAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnStartDictationAsync));

            try
            {
                if (this.homeWindow != null && this.homeWindow.HomeControllerViewModel != null)
                {
                    await StartDictationAsync(false);
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Shows a WinForms folder browser with the new-folder button enabled and writes the chosen
        /// path to PACSFolder only on OK, so cancelling leaves the setting unchanged. Any exception
        /// is traced, sent to analytics and shown, then not rethrown.
        /// </summary>
        private void DoSelectPACSFolder(PACSSettingsViewModel PACSSettings)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.DoSelectPACSFolder));
            try
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog 
                { 
                    ShowNewFolderButton = true 
                };
                
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    PACSSettings.PACSFolder = dialog.SelectedPath;
                }
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(this.DoSelectPACSFolder), exception);
                this.analyticsSubsystem.TrackException(exception);
                this.DisplayMessage("An error occurred while selecting the PACS Folder", "PACS Error", MessageBoxImage.Hand);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Completes the field dialog's view model by storing the field, its display text and the
        /// entered mapping as Result, and then setting IsDone. Result is assigned first, so
        /// anything that reacts to IsDone finds the result already in place.
        /// </summary>
        private void SavePACSField(PACSFieldViewModel pacsFieldViewModel, PACSMessageField field, string fieldMapping)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.SavePACSField));
            try
            {
                pacsFieldViewModel.Result = new PACSFieldMappingViewModel
                {
                    Field = field,
                    DisplayName = field.ToDisplayText(),
                    FieldMapping = fieldMapping
                };
                pacsFieldViewModel.IsDone = true;
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(this.SavePACSField), exception);
                this.analyticsSubsystem.TrackException(exception);
                this.DisplayMessage("An error occurred while saving the PACS Field", "Save Error", MessageBoxImage.Hand);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        
        /// <summary>
        /// Opens the shared mapping editor in Add mode with no existing mapping; only the title,
        /// heading and mode differ from EditPACSFieldMappingAsync. Exceptions from the editor are
        /// traced, tracked and shown rather than rethrown.
        /// </summary>
        private async Task AddPACSFieldMappingAsync(PACSSettingsViewModel pacsSettings)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(AddPACSFieldMappingAsync));
            try
            {
                const string windowTitle = "Add PACS XML Mapping";
                const string windowHeading = "Select a Field and a enter a XML Mapping";
                const PACSFieldEditMode editMode = PACSFieldEditMode.Add;
                PACSFieldMappingViewModel field = null;

                await this.UpdatePACSFieldMappingAsync(pacsSettings, windowTitle, windowHeading, editMode, field);
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(this.AddPACSFieldMappingAsync), exception);
                this.analyticsSubsystem.TrackException(exception);
                this.DisplayMessage("An error occurred while adding a PACS Field", "Add Error", MessageBoxImage.Hand);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        
        /// <summary>
        /// Finds the existing mapping for the given field in PACSFields and opens the editor in
        /// Edit mode. When no entry matches, viewModelField is null, which is the same value the
        /// Add path passes.
        /// </summary>
        private async Task EditPACSFieldMappingAsync(PACSSettingsViewModel pacsSettings, PACSMessageField? field)
        {
            this.traceSource.TraceEvent(TraceEventType.Start, 0, nameof(this.EditPACSFieldMappingAsync));
            try
            {
                const string windowTitle = "Edit PACS XML Mapping";
                const string windowHeading = "Update the XML Mapping for the Field";
                var viewModelField = pacsSettings.PACSFields.FirstOrDefault(n => n.Field == field);
                const PACSFieldEditMode editMode = PACSFieldEditMode.Edit;

                await this.UpdatePACSFieldMappingAsync(pacsSettings, windowTitle, windowHeading, editMode, viewModelField);
            }
            catch (Exception exception)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Exception in {0}: {1}", nameof(this.EditPACSFieldMappingAsync), exception);
                this.analyticsSubsystem.TrackException(exception);
                this.DisplayMessage("An error occurred while editing a PACS Field", "Edit Error", MessageBoxImage.Hand);
            }
            finally
            {
                this.traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        #endregion
    }
}
