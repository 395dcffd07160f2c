/*
 * Maps a sequence of device folder configuration options to a new ObservableCollection holding
 * each option's Client, in the same order, for one-way binding. Any other input, including null,
 * returns Binding.DoNothing, so the binding leaves its target unchanged. The collection is filled
 * once per conversion, so later changes to the source sequence appear only when the binding
 * converts again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.ValueConverters
{
    internal class ClientForConfigurationOptionValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var configurationOptions = value as IEnumerable<DeviceFolderConfigurationOptionViewModel>;
            if (configurationOptions == null)
            {
                return Binding.DoNothing;
            }
            var clients = new ObservableCollection<ClientViewModel>();
            
            foreach (var configurationOption in configurationOptions )
            {
                // Duplicate and null clients are added as they come.
                clients.Add(configurationOption.Client);
                
            }
            return clients;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("ClientForConfigurationOptionValueConverter is a one-way value converstion");
        }

        #endregion IValueConverter Members
    }
}
