using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Solridex.DataFlow;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    /// <summary>
    /// Backs the workstation default client and location screen. Choosing a client rebuilds the
    /// location list. Location can only be edited for a real client; a null or "none" client locks
    /// it back to the "none" location.
    /// </summary>
    public class WorkstationDefaultsViewModel : INotifyPropertyChanged, IViewModelHasChanged
    {
        //Sink and child VM.
        CacheManagementSubsystem cache;
        IWorkstationDefaultsSink sink;

        //Properties.
        Solridex.InSync.ViewModels.UserSessionViewModel _UserSession = null;
        LocationViewModel _DefaultLocation = null;
        ClientViewModel _DefaultClient = null;
        System.Collections.ObjectModel.ObservableCollection<ClientViewModel> _Clients = null;
        System.Collections.ObjectModel.ObservableCollection<LocationViewModel> _Locations = null;
        bool? _CanChangeLocation = null;

        //Runtime Properties.
        bool _HasChanged = false;

        public WorkstationDefaultsViewModel(IWorkstationDefaultsSink sink, CacheManagementSubsystem cache)
        {
            this.sink = sink;
            this.cache = cache;

            //Initialize collections and default values.
            this.Clients = new System.Collections.ObjectModel.ObservableCollection<ClientViewModel>();
            this.Locations = new System.Collections.ObjectModel.ObservableCollection<LocationViewModel>();
            this.LoadClients();
            this.LoadLocations();
            // Assigning the "none" client runs the DefaultClient cascade, which sets HasChanged to
            // true. That is why the reset below must stay last.
            this.DefaultClient = this.cache.GetClient(Uris.None);
            this.DefaultLocation = this.cache.GetLocation(Uris.None);

            //By default, HasChanged is false.
            this.HasChanged = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler changed = PropertyChanged;

            // Notify data bound properties that there is a change in property.
            if (changed != null)
                changed(this, new PropertyChangedEventArgs(propertyName));

            // Side effects run after listeners are notified. Setters only call here when the
            // reference changes, so assigning the instance already held ends the recursion.
            // Exceptions from the cascade go to the sink instead of to the binding that set the
            // property.
            try
            {
                switch (propertyName)
                {
                    case "UserSession":
                        //Reload the clients when the user session plays into the scene.
                        this.LoadClients();
                        this.LoadLocations();
                        // A new session is not a user edit, so any flag set during the reload is
                        // cleared.
                        this.HasChanged = false;
                        break;
                    case "DefaultClient":

                        //If no default client is set, set the default back to the "none" sentinal value.
                        if (this.DefaultClient == null)
                        {
                            // This assignment re-enters this method for the "none" entry before
                            // the rest of this case runs. If Clients holds no "none" entry, the
                            // client stays null and location is locked below.
                            this.DefaultClient = this.Clients.Where(i => i.Id == Uris.None).FirstOrDefault();
                        }

                        //Add the DefaultClient to the collection.
                        this.AddClientToCollection(this.DefaultClient);

                        //If the cache contains a client then get the default location.
                        if (this.DefaultClient != null)
                        {
                            // The location is reset before LoadLocations runs. LoadLocations then
                            // captures and restores "none" rather than a location of the previous
                            // client, which would otherwise be carried into the new list.
                            this.DefaultLocation = cache.GetLocation(Uris.None);

                            //Load the default locations for the newly selected client.
                            this.LoadLocations();
                            if (this.DefaultClient.Id != Uris.None)
                            {
                                this.CanChangeLocation = true;
                            }
                            else
                            {
                                //This is the case that the "none" client is selected.
                                this.CanChangeLocation = false;
                            }
                        }
                        else
                        {
                            //Disable editing location.
                            this.CanChangeLocation = false;
                        }

                        this.HasChanged = true;
                        break;
                    case "DefaultLocation":
                        //If no default location is set, set the default back to the "none" sentinal value.
                        if (this.DefaultLocation == null)
                        {
                            this.DefaultLocation = this.Locations.Where(i => i.Id == Uris.None).FirstOrDefault();
                        }
                        this.AddLocationToCollection(this.DefaultLocation);

                        this.HasChanged = true;
                        break;
                    case "CanChangeLocation":
                        // A null value counts as locked.
                        if (!this.CanChangeLocation.GetValueOrDefault())
                        {
                            //Default back to none.
                            this.DefaultLocation = this.Locations.Where(i => i.Id == Uris.None).FirstOrDefault();
                        }
                        break;
                }
            }
            catch (Exception x)
            {
                this.sink.OnWorkstationDefaultsChangeFailed(x);
            }
        }

        private void LoadClients()
        {
            // Captured so the selection can be put back if it changes while the list is built.
            // Reassigning the same instance raises nothing.
            ClientViewModel defaultClient = this.DefaultClient;

            //Add default client. This is needed. Even when the form is loaded the initial default
            //client is none. No other clients is added however to the collection.
            this.AddClientToCollection(this.cache.GetClient(Uris.None));
            this.AddClientToCollection(defaultClient);

            //If the relay is attached (connected), proceed with getting / replacing the client collection.
            if (this.UserSession != null)
            {
                UserViewModel user = this.UserSession.User;
                // Only the session user's own client is added. Entries already present are never
                // removed, so the list only grows.
                this.AddClientToCollection(user.Client);
            }

            //Reselect the specified default client.
            if (defaultClient != null)
            {
                this.DefaultClient = defaultClient;
            }
        }

        private void LoadLocations()
        {
            // Captured before Clear so the selection can be restored if it changes while the list
            // is empty.
            LocationViewModel defaultLocation = this.DefaultLocation;

            //Clear out the location collection for change of client and re-add the "none" default location.
            this.Locations.Clear();
            this.AddLocationToCollection(this.cache.GetLocation(Uris.None));
            // The current selection is kept in the list even when it belongs to no listed client.
            this.AddLocationToCollection(defaultLocation);

            //If the relay is attached (connected), proceed with getting / replacing the location collection.
            if (this.UserSession != null)
            {
                // Only locations whose Client equals the selected DefaultClient under == are
                // listed, sorted by name.
                foreach (LocationViewModel c in this.UserSession.User.AvailableLocations.Where(
                    i => i.Client == this.DefaultClient).OrderBy(i => i.Name))
                {
                    this.AddLocationToCollection(c);
                }
            }

            //Reselect the specified default location.
            if (defaultLocation != null)
            {
                this.DefaultLocation = defaultLocation;
            }
        }

        private void AddClientToCollection(ClientViewModel client)
        {
            // Duplicates are matched by Id, not by reference. A second instance with an existing
            // Id is dropped and the first one stays. Null is ignored.
            if (client != null && this.Clients.Where(i => i.Id == client.Id).Count() == 0)
            {
                this.Clients.Add(client);
            }
        }

        private void AddLocationToCollection(LocationViewModel location)
        {
            // Same rule as for clients: null is ignored, and the first instance for each Id wins.
            if (location != null && this.Locations.Where(i => i.Id == location.Id).Count() == 0)
            {
                this.Locations.Add(location);
            }
        }

        //Public properties.
        public Solridex.InSync.ViewModels.UserSessionViewModel UserSession
        {
            get { return _UserSession; }
            set
            {
                if (_UserSession != value)
                {
                    _UserSession = value;
                    OnPropertyChanged("UserSession");
                }
            }
        }
        public LocationViewModel DefaultLocation
        {
            get { return _DefaultLocation; }
            set
            {
                if (_DefaultLocation != value)
                {
                    _DefaultLocation = value;
                    OnPropertyChanged("DefaultLocation");
                }
            }
        }
        public ClientViewModel DefaultClient
        {
            get { return _DefaultClient; }
            set
            {
                // This comparison is by reference. A different instance with the same Id still
                // counts as a change and runs the full cascade.
                if (_DefaultClient != value)
                {
                    _DefaultClient = value;
                    OnPropertyChanged("DefaultClient");
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<ClientViewModel> Clients
        {
            get { return _Clients; }
            set
            {
                if (_Clients != value)
                {
                    _Clients = value;
                    OnPropertyChanged("Clients");
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<LocationViewModel> Locations
        {
            get { return _Locations; }
            set
            {
                if (_Locations != value)
                {
                    _Locations = value;
                    OnPropertyChanged("Locations");
                }
            }
        }
        public bool? CanChangeLocation
        {
            get { return _CanChangeLocation; }
            set
            {
                if (_CanChangeLocation != value)
                {
                    _CanChangeLocation = value;
                    OnPropertyChanged("CanChangeLocation");
                }
            }
        }
        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                if (_HasChanged != value)
                {
                    _HasChanged = value;
                    OnPropertyChanged("HasChanged");
                }
            }
        }
    }
}
