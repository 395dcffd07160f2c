/*
 * Builds a ModelHttpContent from an item, its serializer, element name and namespace, letting the
 * compiler infer the type argument.
 */
namespace Solridex.InSync.ServiceProxy.Content
{
  using Solridex.Core;

  internal static class ModelHttpContent
  {
    internal static ModelHttpContent<T> Create<T>(T item, IXmlSerializer<T> serializer, string elementName, string namespaceString) => new ModelHttpContent<T>(item, serializer, elementName, namespaceString);
  }
}
