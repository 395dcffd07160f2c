/*
 * Turns a birth date and optional reference dates from a multi-binding into an age in whole years,
 * returned as a string. values[0] is the birth date. values[1] onward are tried in order, and the
 * first one that parses replaces today's date as the day the age is measured at. Each value is
 * parsed from its ToString text with DateTime.TryParse, so the current culture's date formats
 * apply. A null or empty array, or a missing or unparsable birth date, yields null, and
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Solridex.InSync.ValueConverters
{
    public class AppointmentAgeMultiValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return null;
            }

            var totalValues = values.Count();

            if (totalValues == 0)
            {
                return null;
            }

            var birthObject = values[0];
            if (birthObject == null)
            {
                return null;
            }

            DateTime birthDate;
            if (!DateTime.TryParse(birthObject.ToString(), out birthDate))
            {
                return null;
            }

            // Kept as the reference date when no later value is non-null and parsable, so the age
            // is then measured at today.
            var currentDate = DateTime.Today;

            for (var i = 1; i < totalValues; i++)
            {
                var otherDateItem = values[i];
                if (otherDateItem == null)
                {
                    continue;
                }

                // When one of the other dates are valid, stop looking for another one.
                DateTime otherDate;
                if (DateTime.TryParse(otherDateItem.ToString(), out otherDate))
                {
                    currentDate = otherDate;
                    break;
                }
            }

            // Subtracts one year when the birthday has not yet come in the reference year: with a
            // year difference of 34, birth month 3 day 15 and reference month 3 day 10, the day
            // check fails and the age is 33, while reference day 15 or later gives 34. A reference
            // date before the birth date gives a negative age.
            var difference = currentDate.Year - birthDate.Year;
            int age;
            if (currentDate.Month > birthDate.Month)
            {
                age = difference;
            }
            else if (currentDate.Month < birthDate.Month)
            {
                age = difference - 1;
            }
            else if (currentDate.Day >= birthDate.Day)
            {
                age = difference;
            }
            else
            {
                age = difference - 1;
            }

            return age.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IMultiValueConverter Members
    }
}
