/*
 * Appends a query parameter for a field only when a value exists, so the list ends up holding just
 * the fields that carry data.
 */
using Solridex.Model.HeaderConfiguration;
using System;
using System.Collections.Generic;

namespace Solridex.InSync.HeaderConfigurations
{
    public static class ParametersExtensions
    {
        /// <summary>
        /// Only null is skipped; an empty string is still added as TextData.
        /// </summary>
        public static void TryAddTextData(this List<QueryParameterFieldData> parameters, Field field, string data)
        {
            if (data == null)
            {
                return;
            }

            parameters.Add(new QueryParameterFieldData
            {
                Field = field,
                Data = new TextData
                {
                    Data = data,
                },
            });
        }

        /// <summary>
        /// A null date adds nothing; any other value is wrapped in DateData unchanged.
        /// </summary>
        public static void TryAddDateData(this List<QueryParameterFieldData> parameters, Field field, DateTime? data)
        {
            if (data == null)
            {
                return;
            }

            parameters.Add(new QueryParameterFieldData
            {
                Field = field,
                Data = new DateData
                {
                    Data = data,
                },
            });
        }
    }
}
