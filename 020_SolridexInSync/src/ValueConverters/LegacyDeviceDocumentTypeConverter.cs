/*
 * Lists the legacy document types assigned anywhere in a device's folder tree as one
 * comma-separated string, or "None" when the value is not an IDevice or no folder has a type.
 * Folders are visited breadth-first from RootFolder with a queue. The root's type therefore comes
 * first, then those of its direct subfolders in order, then the next level down.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Solridex.InSync.Devices;

namespace Solridex.InSync.ValueConverters
{
    public class LegacyDeviceDocumentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IDevice device)
            {
                var foldersToVisit = new Queue<IFolder>();
                foldersToVisit.Enqueue(device.RootFolder);
                var documentTypes = new List<string>();

                while (foldersToVisit.Count != 0)
                {
                    var currentFolder = foldersToVisit.Dequeue();
                    // Blank types are skipped. Duplicates are kept, so two folders with the same
                    // type list it twice.
                    if (!string.IsNullOrWhiteSpace(currentFolder.LegacyDocumentType))
                        documentTypes.Add(currentFolder.LegacyDocumentType);

                    foreach (var subFolder in currentFolder.Folders)
                    {
                        foldersToVisit.Enqueue(subFolder);   
                    }
                }

                if (documentTypes.Count > 1)
                {
                    var strLegacyDocTypes = documentTypes.Aggregate((i, j) => i + ", " + j);
                    return strLegacyDocTypes.Trim();
                }

                // With a single type the result is that type trimmed; with none it is "None".
                return documentTypes.Count == 1 ? documentTypes.FirstOrDefault().Trim() : "None";
            }

            return "None";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
