/*
 * A document type keyed by a URI. Code, Name and PromptType can be set only within this assembly,
 * while Id can be set anywhere.
 */
using Solridex.ShadowSync.Model;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class DocumentType : IEntity
	{
		public Uri Id { get; set; }
		public string Code { get; internal set; }
		public string Name { get; internal set; }
		public EmulationPromptType? PromptType { get; internal set; }
	}
}
