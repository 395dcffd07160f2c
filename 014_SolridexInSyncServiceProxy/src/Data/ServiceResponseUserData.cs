/*
 * Holds the signed-in user from the service with its entry Id and thirteen links. The constructor
 * copies each link once into a get-only property, and the base keeps the Id and the ClientUser.
 * Nothing is validated, so a null link passes straight through to its property.
 */
using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// The signed-in user and the links of the user entry; a link the entry lacks stays null.
    /// </summary>
    public class ServiceResponseUserData : ServiceResponseData<ClientUser>
    {
        /// <summary>
        /// Every parameter but the last is a Uri taken by position, so the call that fills this
        /// must list the links in exactly this order; a swap still compiles and mislabels them.
        /// </summary>
        public ServiceResponseUserData(
            Uri id,
            Uri clientURL,
            Uri documentTypesURL,
            Uri locationsURL,
            Uri proxyUsersURL,
            Uri dictationsURL,
            Uri ticketsURL,
            Uri settingsURL,
            Uri passwordURL,
            Uri workflowSearchURL,
            Uri appointmentsURL,
            Uri dictationTemplatesURL,
            Uri resourcesURL,
            Uri contactInfoURL,
            ClientUser user)
            : base(id, user)
        {
            ClientURL = clientURL;
            DocumentTypesURL = documentTypesURL;
            LocationsURL = locationsURL;
            ProxyUsersURL = proxyUsersURL;
            DictationsURL = dictationsURL;
            TicketsURL = ticketsURL;
            SettingsURL = settingsURL;
            PasswordURL = passwordURL;
            WorkflowSearchURL = workflowSearchURL;
            AppointmentsURL = appointmentsURL;
            DictationTemplatesURL = dictationTemplatesURL;
            ResourcesURL = resourcesURL;
            ContactInfoURL = contactInfoURL;
        }

        /// <summary>
        /// None of these has a setter, so changing one link means building a new instance with
        /// every argument again.
        /// </summary>
        public Uri ClientURL { get; }

        public Uri DocumentTypesURL { get; }

        public Uri LocationsURL { get; }

        public Uri ProxyUsersURL { get; }

        public Uri DictationsURL { get; }

        public Uri TicketsURL { get; }

        public Uri SettingsURL { get; }

        public Uri PasswordURL { get; }

        public Uri WorkflowSearchURL { get; }

        public Uri AppointmentsURL { get; }

        public Uri DictationTemplatesURL { get; }

        public Uri ResourcesURL { get; }

        public Uri ContactInfoURL { get; }
    }
}
