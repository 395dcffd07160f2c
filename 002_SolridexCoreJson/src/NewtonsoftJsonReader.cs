using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NewtonsoftJsonToken = Newtonsoft.Json.JsonToken;

namespace Solridex.Core.Json
{

    /// <summary>
    /// Adapts Newtonsoft's JsonTextReader to IJsonReader, mapping its tokens to a smaller set and
    /// hiding comments and other unsupported tokens.
    /// </summary>
    public class NewtonsoftJsonReader : IJsonReader
    {
        private TextReader textReader;

        JsonTextReader innerReader;

        JsonToken tokenType;

        public NewtonsoftJsonReader(TextReader textReader)
        {
            var jsonReader = new JsonTextReader(textReader);
            // The caller owns the TextReader, so closing this reader must not close it.
            jsonReader.CloseInput = false;

            /**
             * We need to turn off the default DateParseHandling so that any instances
             * of DateTime will be returned as raw strings. This is important because
             * we'll need any RFC3339 DateTimes to be passed exactly as they appeared
             * in the JSON without being escaped (this is necessary because System.DateTime
             * does not properly keep track of sub-second details or timezone offsets).
             */
            jsonReader.DateParseHandling = DateParseHandling.None;

            this.textReader = textReader;
            this.innerReader = jsonReader;
            // Until the first read, TokenType reports None.
            this.tokenType = JsonToken.None;
        }

        object IJsonReader.Value
        {
            get { return this.innerReader.Value; }
        }

        JsonToken IJsonReader.TokenType
        {
            get { return this.tokenType; }
        }

        /// <summary>
        /// Returns false at end of input, and also when only skipped tokens remained before the
        /// end.
        /// </summary>
        async Task<bool> IJsonReader.ReadAsync()
        {
            if (!await this.innerReader.ReadAsync())
            {
                return false;
            }

            return await this.SkipUnsupportedTokensAsync()
                    != JsonToken.None;
        }

        /// <summary>
        /// After skipping a value, any comments or unsupported tokens that follow are passed over
        /// too, so TokenType is always a supported token.
        /// </summary>
        async Task IJsonReader.SkipAsync()
        {
            await this.innerReader.SkipAsync();
            await this.SkipUnsupportedTokensAsync();
        }

        /// <summary>
        /// Advances past comments and unmapped tokens until a supported token or end of input,
        /// updating the cached token type.
        /// </summary>
        private async Task<JsonToken> SkipUnsupportedTokensAsync()
        {
            while (true)
            {
                if (this.innerReader.TokenType == NewtonsoftJsonToken.Comment)
                {
                    if (await this.innerReader.ReadAsync())
                    {
                        continue;
                    }
                    else
                    {
                        this.tokenType = JsonToken.None;
                        return JsonToken.None;
                    }
                }

                JsonToken? convertedToken = Convert(this.innerReader.TokenType);
                if (convertedToken != null)
                {
                    this.tokenType = convertedToken.Value;
                    return convertedToken.Value;
                }

                // Unmapped tokens such as Constructor are skipped together with their content.
                await this.innerReader.SkipAsync();
            }
        }

        private static JsonToken? Convert(NewtonsoftJsonToken token)
        {
            switch (token)
            {
                case NewtonsoftJsonToken.None:
                    return JsonToken.None;

                case NewtonsoftJsonToken.StartObject:
                    return JsonToken.StartObject;

                case NewtonsoftJsonToken.Null:
                    return JsonToken.Null;

                case NewtonsoftJsonToken.PropertyName:
                    return JsonToken.PropertyName;

                case NewtonsoftJsonToken.EndObject:
                    return JsonToken.EndObject;

                case NewtonsoftJsonToken.String:
                    return JsonToken.String;

                // Both integer and floating-point literals become Number; serializers tell them
                // apart by the boxed type of Value.
                case NewtonsoftJsonToken.Float:
                case NewtonsoftJsonToken.Integer:
                    return JsonToken.Number;

                case NewtonsoftJsonToken.StartArray:
                    return JsonToken.StartArray;

                case NewtonsoftJsonToken.EndArray:
                    return JsonToken.EndArray;

                case NewtonsoftJsonToken.Boolean:
                    return JsonToken.Boolean;

                default:
                    // Skip any other JSON tokens that do not normally appear at the root, such
                    // as Comment and Constructor.
                    return null;
            }
        }
    }

}
