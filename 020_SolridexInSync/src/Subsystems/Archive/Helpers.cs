/*
 * Builds the base file name for a dictation package. When custom naming is on, each option in the
 * list picks one value from the dictation info, patient, appointment, user, document type or
 * location, or the supplied text. Values are stripped of characters invalid in file names and
 * joined with single spaces, skipping missing or blank ones. If custom naming is off, yields
 * nothing, or throws, the name falls back to a UTC timestamp, the dictation ID and the receipt
 * code. A caught exception is handed back through the out parameter rather than thrown.
 */
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Solridex.InSync.Subsystems.Archive
{
  public static class Helpers
  {
    /// <summary>
    /// Used for the fallback timestamp: eight date digits, a space, then six digits of 24-hour
    /// time.
    /// </summary>
    public const string DictationPackageDateFormat = "yyyyMMdd HHmmss";

    /// <summary>
    /// Returns null without calling mapping when the input is null; otherwise returns whatever
    /// mapping returns.
    /// </summary>
    public static U Map<T, U>(this T nullable, Func<T, U> mapping) where T : class where U : class
    {
      return nullable == null ? null : mapping(nullable);
    }

    /// <summary>
    /// Generate a package file name without extension.
    /// e.g., "{date} {time} {dictation ID} {receipt code}"
    /// </summary>
    public static string GeneratePackageFileName(
      bool useCustomFileName,
      IEnumerable<FileNamingOptions> customFileNameList,
      string customFileNameTextOptionText,
      InSyncDictationInfo dictationInfo,
      AppointmentViewModel appointment,
      PatientViewModel patient,
      UserViewModel user,
      DocumentTypeViewModel documentType,
      LocationViewModel location,
      out Exception exception)
    {
      try
      {
        if (useCustomFileName)
        {
          StringBuilder builder = new StringBuilder();
          // The list order sets the order of parts in the name, and a repeated option adds its
          // value again.
          foreach (var item in customFileNameList)
          {
            string text = null;

            switch (item)
            {
              case FileNamingOptions.PatientID:
                // The code stored on the dictation wins over the patient's own code.
                if (dictationInfo.PatientCode != null)
                {
                  text = dictationInfo.PatientCode;
                }
                else if (patient != null)
                {
                  text = patient.Code;
                }
                break;
              case FileNamingOptions.PatientName:
                if (patient != null && patient.Name != null)
                {
                  text = patient.Name.FullName;
                }
                break;
              case FileNamingOptions.PatientLastName:
                if (patient != null && patient.Name != null)
                {
                  text = patient.Name.Last;
                }
                break;
              case FileNamingOptions.PatientFirstName:
                if (patient != null && patient.Name != null)
                {
                  text = patient.Name.First;
                }
                break;
              case FileNamingOptions.Gender:
                if (patient != null)
                {
                  // A patient with no gender yields "U"; with no patient the part is skipped.
                  text = patient.Gender ?? "U";
                }
                break;
              case FileNamingOptions.Birthdate:
                if (patient != null)
                {
                  if (patient.Birthdate != null)
                  {
                    // Formatted as yyyyMMdd; a null birthdate adds nothing.
                    text = string.Format("{0:yyyyMMdd}", patient.Birthdate);
                  }
                }
                break;
              case FileNamingOptions.AppointmentDate:
                {
                  // The dictation's own appointment date takes precedence over the appointment's;
                  // if both are null the part is skipped.
                  var date = dictationInfo.AppointmentDate ?? appointment?.AppointmentDate;
                  if (date != null)
                  {
                    text = string.Format("{0:yyyyMMdd}", date);
                  }
                }
                break;
              case FileNamingOptions.DateDictated:
                if (dictationInfo.DateDictated != null)
                {
                  text = string.Format("{0:yyyyMMdd}", dictationInfo.DateDictated);
                }
                break;
              case FileNamingOptions.AuthorName:
                // The value comes from the user argument; a null user adds nothing to the name.
                if (user != null)
                {
                  text = user.UserName;
                }
                break;
              case FileNamingOptions.DocumentType:
                if (documentType != null)
                {
                  // Sentinel IDs are written as fixed words instead of the document type's short
                  // name.
                  if (documentType.Id == Uris.ClientDefault)
                  {
                    text = "ClientDefault";
                  }
                  else if (documentType.Id == Uris.UserDefault)
                  {
                    text = "UserDefault";
                  }
                  else
                  {
                    text = documentType.ShortName;
                  }
                }
                break;
              case FileNamingOptions.Location:
                if (location != null)
                {
                  // Sentinel IDs become fixed words; any other location contributes the text of
                  // its LocationID.
                  if (location.Id == Uris.None)
                  {
                    text = "None";
                  }
                  else if (location.Id == Uris.UserDefault)
                  {
                    text = "UserDefault";
                  }
                  else if (location.Id == Uris.WorkstationDefault)
                  {
                    text = "WorkstationDefault";
                  }
                  else
                  {
                    text = location.LocationID.ToString();
                  }
                }
                break;
              case FileNamingOptions.OrderNumber:
                // Each of these appointment options needs both an appointment and its UserFields,
                // otherwise the part is skipped.
                if (appointment != null && appointment.UserFields != null)
                {
                  text = appointment.UserFields.OrderNumber;
                }
                break;
              case FileNamingOptions.UserField1:
                if (appointment != null && appointment.UserFields != null)
                {
                  text = appointment.UserFields.UserField1;
                }
                break;
              case FileNamingOptions.UserField2:
                if (appointment != null && appointment.UserFields != null)
                {
                  text = appointment.UserFields.UserField2;
                }
                break;
              case FileNamingOptions.UserField3:
                if (appointment != null && appointment.UserFields != null)
                {
                  text = appointment.UserFields.UserField3;
                }
                break;
              case FileNamingOptions.UserField4:
                if (appointment != null && appointment.UserFields != null)
                {
                  text = appointment.UserFields.UserField4;
                }
                break;
              case FileNamingOptions.UserField5:
                if (appointment != null && appointment.UserFields != null)
                {
                  text = appointment.UserFields.UserField5;
                }
                break;
              case FileNamingOptions.Text:
                // The free text goes through the same character stripping as the other values.
                text = customFileNameTextOptionText;
                break;
            }

            if (text != null)
            {
              // Removes every character the OS forbids in file names, e.g. "A/B" becomes "AB".
              foreach (var invalidChar in Path.GetInvalidFileNameChars())
              {
                text = text.Replace(invalidChar.ToString(), "");
              }
              // Values that are empty or only whitespace after stripping are dropped, so no
              // doubled separators appear.
              if (!string.IsNullOrWhiteSpace(text))
              {
                // The space goes only between parts, never before the first.
                if (builder.Length > 0)
                {
                  builder.Append(" ");
                }
                builder.Append(text);
              }
            }
          }

          // An empty result, such as when every selected value is missing, falls through to the
          // default name.
          if (builder.Length > 0)
          {
            exception = null;
            return builder.ToString();
          }
        }

        // Reached when custom naming is off or produced nothing; there is no error to report.
        exception = null;
      }
      catch (Exception ex)
      {
        // Any failure while building the custom name is returned to the caller, and the default
        // name is used instead.
        exception = ex;
      }

      // UtcNow is used, so the stamp does not depend on the machine's time zone; calls in
      // different seconds give different names.
      string timestamp = DateTime.UtcNow.ToString(DictationPackageDateFormat);
      // The timestamp itself contains a space, so the result has four space-separated pieces:
      // date, time, dictation ID and receipt code.
      return string.Format("{0} {1} {2}", timestamp, dictationInfo.Id, dictationInfo.ReceiptCode);
    }
  }
}
