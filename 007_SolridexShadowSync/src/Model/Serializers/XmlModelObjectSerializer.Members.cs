using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;
using Solridex.Core.Injections;
using Solridex.Core.XmlSerializers;

namespace Solridex.ShadowSync.Model.Serializers
{
    public partial class XmlModelObjectSerializer
    {
        // Constants, because the readers use them as case labels.
        private const string NAMESPACE_ShadowSync = "http://solridex.com/ShadowSync";
        private const string NAMESPACE_UserFields = "http://solridex.com/Transcription/LegacyUserFields";

        private IXmlSerializer<DateTimeOffset?> externalSerializer0;
        private IXmlSerializer<TimeSpan?> externalSerializer1;
        private IXmlSerializer<DateTimeOffset?> externalSerializer3;
        private IXmlSerializer<RecordingMethod> externalSerializer5;
        private IXmlSerializer<EmulationPromptType> externalSerializer6;

        private IXmlSerializer<List<Associate>> internalSerializer7;
        private IXmlSerializer<List<Authentication>> internalSerializer8;
        private IXmlSerializer<List<DeviceFolder>> internalSerializer10;
        private IXmlSerializer<List<DeviceFolderConfigurationOption>> internalSerializer11;
        private IXmlSerializer<List<DictationOrderInfo>> internalSerializer12;
        private IXmlSerializer<List<LatentInformation>> internalSerializer13;
        private IXmlSerializer<List<OptionalVariable>> internalSerializer14;
        private IXmlSerializer<List<PatientOrder>> internalSerializer15;
        private IXmlSerializer<List<QAFeedbackRating>> internalSerializer16;
        private IXmlSerializer<List<Uri>> internalSerializer23;
        private IXmlSerializer<List<Uri>> internalSerializer24;
        private IXmlSerializer<List<string>> internalSerializer25;
        private IXmlSerializer<List<string>> internalSerializer26;

        /// <summary>
        /// Reads and writes the types that XmlModelSerializer already handles, so that reading is
        /// not written twice.
        /// </summary>
        private XmlModelSerializer modelSerializer;

        public XmlModelObjectSerializer()
        {
            this.externalSerializer0 = new RFC3339Serializer();
            this.externalSerializer1 = new TimeSpanSerializer();
            this.externalSerializer3 = new LegacyRFC3339Serializer();
            this.externalSerializer5 = new __EnumSerializer<RecordingMethod>();
            this.externalSerializer6 = new __EnumSerializer<EmulationPromptType>();
            this.internalSerializer7 = new __InternalSerializer7(this);
            this.internalSerializer8 = new __InternalSerializer8(this);
            this.internalSerializer10 = new __InternalSerializer10(this);
            this.internalSerializer11 = new __ListSerializer<DeviceFolderConfigurationOption>(this, "Configuration", null);
            this.internalSerializer12 = new __ListSerializer<DictationOrderInfo>(this, "Item", NAMESPACE_ShadowSync);
            this.internalSerializer13 = new __ListSerializer<LatentInformation>(this, "Item", NAMESPACE_ShadowSync);
            this.internalSerializer14 = new __ListSerializer<OptionalVariable>(this, "Item", NAMESPACE_ShadowSync);
            this.internalSerializer15 = new __ListSerializer<PatientOrder>(this, "Item", NAMESPACE_ShadowSync);
            this.internalSerializer16 = new __ListSerializer<QAFeedbackRating>(this, "Item", NAMESPACE_ShadowSync);
            var textSerializer = new __TextSerializer();
            this.internalSerializer23 = new __ListSerializer<Uri>(textSerializer, "Item", NAMESPACE_ShadowSync);
            this.internalSerializer24 = new __ListSerializer<Uri>(textSerializer, "Item", NAMESPACE_ShadowSync);
            this.internalSerializer25 = new __ListSerializer<string>(textSerializer, "Item", NAMESPACE_ShadowSync);
            this.internalSerializer26 = new __ListSerializer<string>(textSerializer, "Item", null);
            this.modelSerializer = new XmlModelSerializer();
        }

        // An enum value is written as its member name. Text that names no member reads as the
        // enum's default.
        private class __EnumSerializer<T> : IXmlSerializer<T> where T : struct
        {
            private readonly IReversibleInjection<T, string> injection = EnumToString<T>.Create();

            Task IXmlSerializer<T>.SerializeAsync(T element, XmlWriter xmlWriter)
            {
                xmlWriter.WriteString(this.injection.Apply(element));
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            Task<T> IXmlSerializer<T>.DeserializeAsync(XmlReader xmlReader)
            {
                T value;
                this.injection.TryReverse(xmlReader.ReadElementContentAsString(), out value);
                return Task.FromResult(value);
            }
        }

        // Same layout as the Associate list, for any item type: one itemName child per entry,
        // null entries dropped on write. A null itemNamespace writes the items unqualified and
        // reads them by local name alone.
        private class __ListSerializer<T> : IXmlSerializer<List<T>> where T : class
        {
            private IXmlSerializer<T> itemSerializer;
            private string itemName;
            private string itemNamespace;

            public __ListSerializer(IXmlSerializer<T> itemSerializer, string itemName, string itemNamespace)
            {
                this.itemSerializer = itemSerializer;
                this.itemName = itemName;
                this.itemNamespace = itemNamespace;
            }

            async Task IXmlSerializer<List<T>>.SerializeAsync(List<T> element, XmlWriter xmlWriter)
            {
                if (this.itemNamespace != null && xmlWriter.LookupPrefix(this.itemNamespace) == null)
                {
                    xmlWriter.WriteAttributeString("xmlns", "ShadowSync", null, this.itemNamespace);
                }
                foreach (var __item in element)
                {
                    if (__item != null)
                    {
                        xmlWriter.WriteStartElement(this.itemName, this.itemNamespace);
                        await this.itemSerializer.SerializeAsync(__item, xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();
            }

            async Task<List<T>> IXmlSerializer<List<T>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<T>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }
                var isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }
                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlReader.LocalName == this.itemName
                                && (this.itemNamespace == null || xmlReader.NamespaceURI == this.itemNamespace))
                            {
                                data.Add(await this.itemSerializer.DeserializeAsync(xmlReader));
                                continue;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                    }
                    await xmlReader.SkipAsync();
                }
            }
        }

        // The items of the Uri and string lists: the value is the element's text.
        private class __TextSerializer : IXmlSerializer<Uri>, IXmlSerializer<string>
        {
            Task IXmlSerializer<Uri>.SerializeAsync(Uri element, XmlWriter xmlWriter)
            {
                xmlWriter.WriteString(element.ToString().RemoveInvalidXmlCharacters());
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            Task<Uri> IXmlSerializer<Uri>.DeserializeAsync(XmlReader xmlReader)
            {
                return Task.FromResult(xmlReader.ReadElementContentAsUri());
            }

            Task IXmlSerializer<string>.SerializeAsync(string element, XmlWriter xmlWriter)
            {
                xmlWriter.WriteString(element.RemoveInvalidXmlCharacters());
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            Task<string> IXmlSerializer<string>.DeserializeAsync(XmlReader xmlReader)
            {
                return Task.FromResult(xmlReader.ReadElementContentAsString());
            }
        }

        private partial class __InternalSerializer10
        {
            /// <summary>
            /// Reads the "Folder" children by local name, as the writer leaves them unqualified.
            /// </summary>
            async Task<List<DeviceFolder>> IXmlSerializer<List<DeviceFolder>>.DeserializeAsync(XmlReader xmlReader)
            {
                var data = new List<DeviceFolder>();
                if (!xmlReader.IsStartElement())
                {
                    throw new InvalidOperationException();
                }
                var isEmpty = xmlReader.IsEmptyElement;
                if (!xmlReader.Read() || isEmpty)
                {
                    return data;
                }
                while (true)
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlReader.LocalName == "Folder")
                            {
                                data.Add(await ((IXmlSerializer<DeviceFolder>)parent).DeserializeAsync(xmlReader));
                                continue;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            xmlReader.ReadEndElement();
                            return data;
                    }
                    await xmlReader.SkipAsync();
                }
            }
        }
    }
}
