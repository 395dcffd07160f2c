/*
 * Defines the configuration section types that read endpoint entries through System.Configuration.
 * EndpointsSection exposes an Endpoints collection, and that collection builds one EndpointElement
 * per entry. Id, Name and Address must be present on every entry. SortPriority and IsHidden are
 * optional and come back as nullable values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Solridex.InSync.Subsystems.Connections.Configuration
{
	#region Section
	public class EndpointElement : ConfigurationElement
	{
		private const string Name_String = @"Name";
		private const string Address_String = @"Address";
		private const string Id_String = @"Id";
		private const string SortPriority_String = @"SortPriority";
		private const string IsHidden_String = @"IsHidden";

		[ConfigurationProperty(Id_String, IsRequired = true)]
		public string Id => (string)base[Id_String];
		[ConfigurationProperty(Name_String, IsRequired = true)]
		public string Name => (string)base[Name_String];
		[ConfigurationProperty(Address_String, IsRequired = true)]
		public Uri Address => (Uri)base[Address_String];
		[ConfigurationProperty(SortPriority_String, IsRequired = false)]
		public int? SortPriority => (int?)base[SortPriority_String];
		[ConfigurationProperty(IsHidden_String, IsRequired = false)]
		public bool? IsHidden => (bool?)base[IsHidden_String];
	}

	[ConfigurationCollection(typeof(EndpointElement))]
	public class EndpointsCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new EndpointElement();
		}
		/// <summary>
		/// Entries are keyed by Name, not by Id, so the collection identifies each entry by its
		/// display name.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			if (element is EndpointElement endpointElement)
			{
				return endpointElement.Name;
			}
			throw new InvalidOperationException(@"Unknown Element");
		}
		/// <summary>
		/// Builds a new list on each access, so edits to the returned list do not reach the
		/// collection.
		/// </summary>
		public List<EndpointElement> Endpoints => this.Cast<EndpointElement>().ToList();
	}

	/// <summary>
	/// Read from the Solridex.InSync.Endpoints section. Its Endpoints child holds the entries.
	/// </summary>
	public class EndpointsSection : ConfigurationSection
	{
		private const string Endpoints_String = @"Endpoints";
		[ConfigurationProperty(Endpoints_String)]
		public EndpointsCollection Endpoints => (EndpointsCollection)base[Endpoints_String];
	}
	#endregion
}
