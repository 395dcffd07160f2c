/*
 * Internal factories build containers from an Entry; the two-type form also takes a source model,
 * requires containers holding that model, and exposes the model's serializer.
 */
using Solridex.Atom;
using Solridex.Core;

namespace Solridex.InSync.ServiceProxy
{
    internal interface IContainerFactory<TContainer>
    {
        TContainer GetContainer(Entry entry);
    }

    internal interface IContainerFactory<TModel, TContainer>
        where TContainer : IContainer<TModel>
    {
        TContainer GetContainer(TModel source, Entry entry);

        IXmlSerializer<TModel> GetModelSerializer();
    }
}
