/*
 * Builds typed containers from an Atom feed entry and an already-built model object, copying the
 * entry's Id and using the model as Content. It also hands out the XML serializer used for each
 * model type. Every model type is served by explicit interface implementations, so callers reach
 * it only through the matching IContainerFactory<TModel, TContainer> interface. Some containers
 * also pick up link URIs from the entry when those links exist; a link the entry lacks leaves the
 * matching property at its default.
 */
using Solridex.Atom;
using Solridex.Core;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.Model.HeaderConfiguration;
using Solridex.ShadowSync.Model;
using Solridex.ShadowSync.Model.Serializers;

namespace Solridex.InSync.ServiceProxy
{
	/// <summary>
	/// Container Factory class that creates Container objects from Imported model data
	/// </summary>
	internal class ContainerFactory :
		IContainerFactory<Model.HeaderConfiguration.Configuration, HeaderConfigurationContainer>,
		IContainerFactory<ClientLabels, GenericContainer<ClientLabels>>,
		IContainerFactory<Model.HeaderConfiguration.Searching.Row, HeaderConfigurationSearchRowContainer>,
		IContainerFactory<PatientVisit, PatientVisitContainer>,
		IContainerFactory<Patient, PatientContainer>,
		IContainerFactory<TranscriptionTag, GenericContainer<TranscriptionTag>>,
		IContainerFactory<PatientOrder, PatientOrderContainer>,
		IContainerFactory<ClientUserContactInfo, ClientUserContactInfoContainer>,
		IContainerFactory<ClientSettings, ClientSettingsContainer>
	{

		/// <summary>
		/// One instance per factory, returned by every GetModelSerializer except the two header
		/// configuration ones, so those callers share it.
		/// </summary>
		private XmlModelObjectSerializer shadowSyncSerializer = new XmlModelObjectSerializer();
		/// <summary>
		/// Shared by the Configuration and Searching.Row serializers.
		/// </summary>
		private HeaderConfigurationSerializer headerConfigurationSerializer = new HeaderConfigurationSerializer();

		#region IContainerFactory<Configuration,HeaderConfigurationContainer> Members

		/// <summary>
		/// Only the alternate link is read here; without it ConfigurationURL stays unset and the
		/// container still has Id and Content.
		/// </summary>
		HeaderConfigurationContainer IContainerFactory<Configuration, HeaderConfigurationContainer>.GetContainer(Configuration source, Entry entry)
		{
			var configurationContainer = new HeaderConfigurationContainer()
			{
				Id = entry.Id,
				Content = source,
			};

			if (entry.TryGetAlternateLink(out var alternateLink))
			{
				configurationContainer.ConfigurationURL = alternateLink.Uri;
			}

			return configurationContainer;
		}

		IXmlSerializer<Configuration> IContainerFactory<Configuration, HeaderConfigurationContainer>.GetModelSerializer()
		{
			return headerConfigurationSerializer;
		}

		#endregion

		#region IContainerFactory<ClientLabels,GenericContainer<ClientLabels>> Members
		GenericContainer<ClientLabels> IContainerFactory<ClientLabels, GenericContainer<ClientLabels>>.GetContainer(ClientLabels source, Entry entry)
		{
			return new GenericContainer<ClientLabels>()
			{
				Id = entry.Id,
				Content = source,
			};
		}

		IXmlSerializer<ClientLabels> IContainerFactory<ClientLabels, GenericContainer<ClientLabels>>.GetModelSerializer()
		{
			return shadowSyncSerializer;
		}
		#endregion

		#region IContainerFactory<Row,HeaderConfigurationSearchRowContainer> Members
		/// <summary>
		/// Each of the four link lookups is independent. An entry with only a "Patient" related
		/// link gets PatientLink set and leaves AlternateLink, PatientVisitLink and
		/// PatientOrderLink unset.
		/// </summary>
		HeaderConfigurationSearchRowContainer IContainerFactory<Model.HeaderConfiguration.Searching.Row, HeaderConfigurationSearchRowContainer>.GetContainer(Model.HeaderConfiguration.Searching.Row source, Entry entry)
		{
			var configurationContainer = new HeaderConfigurationSearchRowContainer()
			{
				Id = entry.Id,
				Content = source,
			};

			if (entry.TryGetAlternateLink(out var alternateLink))
			{
				configurationContainer.AlternateLink = alternateLink.Uri;
			}

			// These names are passed to TryGetRelatedLink as given, so they must match the entry's
			// related link names for the URI to be copied.
			if (entry.TryGetRelatedLink("Patient", out var patientRelatedLink))
			{
				configurationContainer.PatientLink = patientRelatedLink.Uri;
			}

			if (entry.TryGetRelatedLink("Patient Visit", out var patientVisitRelatedLink))
			{
				configurationContainer.PatientVisitLink = patientVisitRelatedLink.Uri;
			}

			if (entry.TryGetRelatedLink("Patient Order", out var patientOrderRelatedLink))
			{
				configurationContainer.PatientOrderLink = patientOrderRelatedLink.Uri;
			}

			return configurationContainer;
		}

		IXmlSerializer<Model.HeaderConfiguration.Searching.Row> IContainerFactory<Model.HeaderConfiguration.Searching.Row, HeaderConfigurationSearchRowContainer>.GetModelSerializer()
		{
			return headerConfigurationSerializer;
		}
		#endregion

		#region IContainerFactory<PatientVisit,PatientVisitContainer> Members
		/// <summary>
		/// A visit container keeps the "Associates" related link URI so it can be followed later;
		/// without that link AssociatesURL stays unset.
		/// </summary>
		PatientVisitContainer IContainerFactory<PatientVisit, PatientVisitContainer>.GetContainer(PatientVisit source, Entry entry)
		{
			var patientVisitContainer = new PatientVisitContainer
			{
				Id = entry.Id,
				Content = source
			};

			if (entry.TryGetRelatedLink("Associates", out var associatesLink))
			{
				patientVisitContainer.AssociatesURL = associatesLink.Uri;
			}

			return patientVisitContainer;
		}

		IXmlSerializer<PatientVisit> IContainerFactory<PatientVisit, PatientVisitContainer>.GetModelSerializer()
		{
			return shadowSyncSerializer;
		}

		#endregion

		#region IContainerFactory<ClientUserContactInfo,ClientUserContactInfoContainer> Members

		/// <summary>
		/// EmailVerificationURL is filled only when the entry carries an "Email Verification"
		/// related link.
		/// </summary>
		ClientUserContactInfoContainer IContainerFactory<ClientUserContactInfo, ClientUserContactInfoContainer>.GetContainer(ClientUserContactInfo source, Entry entry)
		{
			var clientUserContactInfoContainer = new ClientUserContactInfoContainer
			{
				Id = entry.Id,
				Content = source
			};

			if (entry.TryGetRelatedLink("Email Verification", out var emailVerificationLink))
			{
				clientUserContactInfoContainer.EmailVerificationURL = emailVerificationLink.Uri;
			}

			return clientUserContactInfoContainer;
		}

		IXmlSerializer<ClientUserContactInfo> IContainerFactory<ClientUserContactInfo, ClientUserContactInfoContainer>.GetModelSerializer()
		{
			return shadowSyncSerializer;
		}

		#endregion

		#region IContainerFactory<ClientSettings,ClientSettingsContainer> Members
		/// <summary>
		/// Settings need no links, so only Id and Content are copied.
		/// </summary>
		ClientSettingsContainer IContainerFactory<ClientSettings, ClientSettingsContainer>.GetContainer(ClientSettings source, Entry entry)
		{
			return new ClientSettingsContainer()
			{
				Id = entry.Id,
				Content = source
			};
		}

		IXmlSerializer<ClientSettings> IContainerFactory<ClientSettings, ClientSettingsContainer>.GetModelSerializer()
		{
			return shadowSyncSerializer;
		}
		#endregion

		#region IContainerFactory<Patient,PatientContainer> Members

		/// <summary>
		/// Patient containers take no links from the entry, unlike visit and search row containers.
		/// </summary>
		PatientContainer IContainerFactory<Patient, PatientContainer>.GetContainer(Patient source, Entry entry)
		{
			return new PatientContainer()
			{
				Id = entry.Id,
				Content = source
			};
		}

		IXmlSerializer<Patient> IContainerFactory<Patient, PatientContainer>.GetModelSerializer()
		{
			return shadowSyncSerializer;
		}

		#endregion

		#region IContainerFactory<TranscriptionTag,GenericContainer<TranscriptionTag>> Members

		/// <summary>
		/// TranscriptionTag has no dedicated container type and uses the generic one, like
		/// ClientLabels.
		/// </summary>
		GenericContainer<TranscriptionTag> IContainerFactory<TranscriptionTag, GenericContainer<TranscriptionTag>>.GetContainer(TranscriptionTag source, Entry entry)
		{
			return new GenericContainer<TranscriptionTag>()
			{
				Id = entry.Id,
				Content = source
			};
		}

		IXmlSerializer<TranscriptionTag> IContainerFactory<TranscriptionTag, GenericContainer<TranscriptionTag>>.GetModelSerializer()
		{
			return shadowSyncSerializer;
		}

		#endregion

		#region IContainerFactory<PatientOrder,PatientOrderContainer> Members

		/// <summary>
		/// Order containers copy only Id and Content; order links reach callers through search row
		/// containers instead.
		/// </summary>
		PatientOrderContainer IContainerFactory<PatientOrder, PatientOrderContainer>.GetContainer(PatientOrder source, Entry entry)
		{
			return new PatientOrderContainer()
			{
				Id = entry.Id,
				Content = source
			};
		}

		IXmlSerializer<PatientOrder> IContainerFactory<PatientOrder, PatientOrderContainer>.GetModelSerializer()
		{
			return shadowSyncSerializer;
		}

		#endregion
	}
}
