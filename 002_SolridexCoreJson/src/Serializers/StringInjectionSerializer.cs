using System;
using System.Threading.Tasks;
using Solridex.Core.Injections;
using Solridex.Core.Json;

namespace Solridex.Core.Json.Serializers
{
    /// <summary>
    /// Bridges a reversible injection between T and string to JSON. Writing applies the injection
    /// and emits a JSON string. Reading first gets text through StringSerializer and then reverses
    /// the injection, throwing when the text does not map back. Because of that path, Number and
    /// Boolean tokens are also accepted as their text form.
    /// </summary>
    public class StringInjectionSerializer<T> : IJsonSerializer<T>
    {
        private readonly IReversibleInjection<T, string> injection;

        public StringInjectionSerializer(
                IReversibleInjection<T, string> injection)
        {
            this.injection = injection;
        }

        async Task<T> IJsonSerializer<T>.DeserializeAsync(IJsonReader reader)
        {
            // A Null token yields a null string here, and it is passed to TryReverse as is;
            // whether that succeeds depends on the injection.
            string innerValue = await StringSerializer.Instance.DeserializeAsync(
                reader);

            T parsed;
            if (!this.injection.TryReverse(innerValue, out parsed))
            {
                // The message includes the rejected text to identify the offending value.
                throw new InvalidOperationException(
                    $"Unable to parse String for {typeof(T)}: {innerValue}");
            }

            return parsed;
        }

        Task IJsonSerializer<T>.SerializeAsync(T value, IJsonWriter writer)
        {
            string str = this.injection.Apply(value);
            writer.WriteString(str);
            return Task.FromResult(0);
        }
    }
}
