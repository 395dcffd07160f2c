/*
 * Shows the names of a sequence of document type view models as one comma-separated string, or
 * "None" when the input is not such a sequence or is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.ValueConverters
{
    public class DeviceDocumentTypesListConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dtList = value as IEnumerable<DocumentTypeViewModel>;
            var docList = dtList?.Select(i => i.Name);
            // docList is null when value is not the expected sequence type, and the pattern test
            // fails on null.
            if (!(docList is IEnumerable<string> documentList))
                return "None";

            if (documentList.Count() > 1)
            {
                // Two names "Letter" and "Note" give "Letter, Note". Trim removes only the outer
                // whitespace, not spaces around inner names.
                var strDocList = documentList.Aggregate((i, j) => i + ", " +  j);
                return strDocList.Trim();
            }

            return documentList.Count() == 1 ? documentList.FirstOrDefault().Trim() : "None";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
