/*
 * Maps each FileNamingOptions value to a readable label for display. The labels split the enum
 * names into separate words, for example PatientLastName becomes "Patient Last Name" and
 * UserField3 becomes "User Field 3". The mapping is a single switch, so it needs no state and
 * allocates no lookup table.
 */
using System;

namespace Solridex.InSync.Subsystems.Preferences
{
    public static class FileNamingOptionsExtensions
    {
        public static string ToDisplayText(this FileNamingOptions fileNamingOption)
        {
            switch (fileNamingOption)
            {
                case FileNamingOptions.PatientID:
                    return "Patient ID";
                case FileNamingOptions.PatientName:
                    return "Patient Name";
                case FileNamingOptions.PatientLastName:
                    return "Patient Last Name";
                case FileNamingOptions.PatientFirstName:
                    return "Patient First Name";
                case FileNamingOptions.Gender:
                    return "Gender";
                case FileNamingOptions.Birthdate:
                    return "Birth Date";
                case FileNamingOptions.AppointmentDate:
                    return "Appointment Date";
                case FileNamingOptions.DateDictated:
                    return "Date Dictated";
                case FileNamingOptions.AuthorName:
                    return "Author Name";
                case FileNamingOptions.DocumentType:
                    return "Document Type";
                case FileNamingOptions.Location:
                    return "Location";
                case FileNamingOptions.OrderNumber:
                    return "Order Number";
                case FileNamingOptions.UserField1:
                    return "User Field 1";
                case FileNamingOptions.UserField2:
                    return "User Field 2";
                case FileNamingOptions.UserField3:
                    return "User Field 3";
                case FileNamingOptions.UserField4:
                    return "User Field 4";
                case FileNamingOptions.UserField5:
                    return "User Field 5";
                // Text shares its label with the default branch, so any value not listed here,
                // including a number cast to the enum that matches no member, is shown as "Text"
                // instead of throwing.
                case FileNamingOptions.Text:
                default:
                    return "Text";
            }
        }
    }
}
