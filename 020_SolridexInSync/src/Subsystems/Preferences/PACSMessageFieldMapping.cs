/*
 * Pairs a PACS message field with a regular expression template string, and maps each field value
 * to the label shown for it. The mapping class only stores the two values; the extension class
 * turns a field into text for display.
 */
using System;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class PACSMessageFieldMapping
    {
        /// <summary>
        /// Nullable, so a mapping can exist before a field is chosen; a null Field has to be
        /// checked before ToDisplayText can be called on its value.
        /// </summary>
        public PACSMessageField? Field { get; set; }

        /// <summary>
        /// RegEx template to be used by InSync with this field.
        /// </summary>
        public string Value { get; set; }
    }

    public static class PACSMessageFieldExtensions
    {
        /// <summary>
        /// A switch with one fixed label per listed field; the returned text is only a display
        /// label and is not used as the field's key.
        /// </summary>
        public static string ToDisplayText(this PACSMessageField field)
        {
            switch (field)
            {
                case PACSMessageField.ClientCode:
                    return "Client Code";
                case PACSMessageField.UserName:
                    return "User Name";
                case PACSMessageField.DocumentTypeCode:
                    return "Document Type Code";
                case PACSMessageField.LocationID:
                    return "Location ID";
                case PACSMessageField.AppointmentDate:
                    return "Appointment Date";
                case PACSMessageField.DateDictated:
                    return "Date Dictated";
                case PACSMessageField.Stat:
                    return "STAT";
                case PACSMessageField.PatientID:
                    return "Patient ID";
                case PACSMessageField.OrderNumber:
                    // OrderNumber is labelled "Legacy Order Number", while OrderOrderNumber
                    // further down gets the plain "Order Number" label.
                    return "Legacy Order Number";
                case PACSMessageField.UserField1:
                    return "User Field 1";
                case PACSMessageField.UserField2:
                    return "User Field 2";
                case PACSMessageField.UserField3:
                    return "User Field 3";
                case PACSMessageField.UserField4:
                    return "User Field 4";
                case PACSMessageField.UserField5:
                    return "User Field 5";
                case PACSMessageField.AccountNumber:
                    return "Account Number";
                case PACSMessageField.OrderOrderNumber:
                    return "Order Number";
                // Any field not listed above returns null, so a newly added enum value shows no
                // label until a case is added here.
                default:
                    return null;
            }
        }
    }
}
