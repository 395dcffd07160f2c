/*
 * Reads patient values from the recording job's current dictation as display strings for patient
 * fields; every other field kind yields null. Null-conditional access means a missing dictation,
 * patient or name gives null instead of throwing.
 */
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;
using System;

namespace Solridex.InSync.HeaderConfigurations
{
    public class PullReadOnlyStringFieldVisitor : IFieldVisitor<string>
    {
        /// <summary>
        /// Read on each visit, so results follow whichever dictation is current at that moment.
        /// </summary>
        private readonly RecordingControllerViewModel job;

        public PullReadOnlyStringFieldVisitor(RecordingControllerViewModel job)
        {
            this.job = job;
        }

        public string Visit(PatientField field)
        {
            var dictation = job.CurrentDictation;
            var patient = dictation?.Patient;
            var name = patient?.Name;
            switch (field.Property)
            {
                case PatientFieldProperty.Id:
                    // The dictation's own patient code takes precedence; the patient record's code
                    // is used only when that is null.
                    return dictation?.PatientCode ?? patient?.Code;
                case PatientFieldProperty.FirstName:
                    return name?.First;
                case PatientFieldProperty.LastName:
                    return name?.Last;
                case PatientFieldProperty.Fullname:
                    return name?.FullName;
                case PatientFieldProperty.Gender:
                    return patient?.Gender;
                case PatientFieldProperty.Birthdate:
                    // A missing birthdate passes null to DateToString and comes back as null.
                    return DateToString(patient?.Birthdate?.DateTime);
                default:
                    return null;
            }
        }

        public string Visit(HeaderField field)
        {
            return null;
        }

        public string Visit(PatientVisitField field)
        {
            return null;
        }

        public string Visit(OrderField field)
        {
            return null;
        }

        public string Visit(UnknownField field)
        {
            return null;
        }

        private string DateToString(DateTime? date)
        {
            if (!date.HasValue)
            {
                return null;
            }

            // "d" is the current culture's short date pattern, so no time part appears.
            return date.Value.ToString("d");
        }

        private string TimeToString(DateTime? date)
        {
            if (!date.HasValue)
            {
                return null;
            }
            // Uses the short time pattern of the current culture.
            return date.Value.ToShortTimeString();
        }
    }
}
