/*
 * Builds the default InSync header configuration from a client's Labels record: a demographic
 * control list, a patient search setup and a visit-level artifact search setup. The public entry
 * point calls one private builder per section, and those builders share small helpers that pair a
 * field with a FieldDataType. The same labels object drives both the demographic controls and the
 * artifact columns. In both, each of the five user fields is added only when its client label is
 * non-blank, so within one call a user field shows up in both places or in neither. Every call
 * returns freshly built objects.
 */
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.Model.HeaderConfiguration.Searching;
using System;
using System.Collections.Generic;

namespace Solridex.InSync.HeaderConfigurations
{
    public static class HeaderConfigurationFactory
    {
        /// <summary>
        /// Fixed identifiers for the system-level header configuration and the InSync default one;
        /// being static readonly, they are built once and shared by all callers.
        /// </summary>
        public static readonly Uri SystemHeaderConfigurationId = new Uri("http://atom.solridex.com/Client/0/HeaderConfiguration/0");
        public static readonly Uri DefaultInSyncConfigurationId = new Uri("http://atom.solridex.com/HeaderConfiguration/InSyncDefault");

        /// <summary>
        /// Every control comes out editable and optional. No caller in this class passes a label,
        /// so each control it builds keeps Label null.
        /// </summary>
        private static DemographicControl CreateDemographicControl(Field field, FieldDataType dataType, string label = null)
        {
            return new DemographicControl
            {
                Field = field,
                DataType = dataType,
                IsReadOnly = false,
                IsRequired = false,
                Label = label
            };
        }

        /// <summary>
        /// Starts with 13 fixed controls in display order, then appends user field controls 1 to 5
        /// in that order. Example: if only UserField2 and UserField4 have non-blank labels, the
        /// list ends with those two and holds 15 controls; with all five set it holds 18.
        /// clientLabels must not be null, or reading UserField1 throws.
        /// </summary>
        private static DemographicConfiguration CreateDemographicConfiguration(Labels clientLabels)
        {
            var controls = new List<DemographicControl>
            {
                CreateDemographicControl(HeaderField.Author.ToField(), FieldDataType.Text),
                CreateDemographicControl(HeaderField.DocumentType.ToField(), FieldDataType.Text),
                CreateDemographicControl(HeaderField.Location.ToField(), FieldDataType.Text),
                CreateDemographicControl(PatientField.FullName.ToField(), FieldDataType.Name),
                CreateDemographicControl(PatientField.Id.ToField(), FieldDataType.Name),
                CreateDemographicControl(PatientField.Birthdate.ToField(), FieldDataType.Date),
                CreateDemographicControl(PatientVisitField.PatientAge.ToField(), FieldDataType.Name),
                CreateDemographicControl(PatientField.Gender.ToField(), FieldDataType.Name),
                CreateDemographicControl(PatientVisitField.AppointmentDate.ToField(), FieldDataType.Date),
                CreateDemographicControl(PatientVisitField.SchedulingResourceName.ToField(), FieldDataType.Name),
                CreateDemographicControl(PatientVisitField.Description.ToField(), FieldDataType.Name),
                CreateDemographicControl(PatientVisitField.ClientLocationName.ToField(), FieldDataType.Name),
                CreateDemographicControl(PatientVisitField.OrderNumber.ToField(), FieldDataType.Name)
            };

            // A null, empty or whitespace label skips the field. The label only decides inclusion;
            // it is not copied onto the control, and the control is typed as Name.
            void AddUserFieldControl(Field field, FieldDataType dateType, string label)
            {
                if (string.IsNullOrWhiteSpace(label))
                {
                    return;
                }
                var control = CreateDemographicControl(field, FieldDataType.Name);
                controls.Add(control);
            }
            AddUserFieldControl(PatientVisitField.UserField1.ToField(), FieldDataType.Name, clientLabels.UserField1);
            AddUserFieldControl(PatientVisitField.UserField2.ToField(), FieldDataType.Name, clientLabels.UserField2);
            AddUserFieldControl(PatientVisitField.UserField3.ToField(), FieldDataType.Name, clientLabels.UserField3);
            AddUserFieldControl(PatientVisitField.UserField4.ToField(), FieldDataType.Name, clientLabels.UserField4);
            AddUserFieldControl(PatientVisitField.UserField5.ToField(), FieldDataType.Name, clientLabels.UserField5);

            return new DemographicConfiguration
            {
                Controls = controls
            };
        }

        private static Criterion CreateCriterion(Field field, FieldDataType dataType)
        {
            return new Criterion
            {
                Field = field,
                Type = dataType
            };
        }

        private static Column CreateColumn(Field field, FieldDataType dataType)
        {
            return new Column
            {
                Field = field,
                Type = dataType
            };
        }

        /// <summary>
        /// Patient search does not read client labels, so its content is the same for every client:
        /// six criteria, two of them visit fields, and five result columns, with Patient as both
        /// source and target.
        /// </summary>
        private static SearchingConfiguration CreatePatientSearchingConfiguration()
        {
            return new SearchingConfiguration()
            {
                Sources = new List<string> { "Patient" },
                Target = "Patient",
                Criteria = new List<Criterion>
                {
                    CreateCriterion(PatientField.Id.ToField(), FieldDataType.Name),
                    CreateCriterion(PatientField.LastName.ToField(), FieldDataType.Name),
                    CreateCriterion(PatientField.FirstName.ToField(), FieldDataType.Name),
                    CreateCriterion(PatientField.Birthdate.ToField(), FieldDataType.Date),
                    CreateCriterion(PatientVisitField.AppointmentDate.ToField(), FieldDataType.Date),
                    CreateCriterion(PatientVisitField.OrderNumber.ToField(), FieldDataType.Name)
                },
                Columns = new List<Column>
                {
                    CreateColumn(PatientField.Id.ToField(), FieldDataType.Name),
                    CreateColumn(PatientField.LastName.ToField(), FieldDataType.Name),
                    CreateColumn(PatientField.FirstName.ToField(), FieldDataType.Name),
                    CreateColumn(PatientField.Gender.ToField(), FieldDataType.Name),
                    CreateColumn(PatientField.Birthdate.ToField(), FieldDataType.Date)
                }
            };
        }

        /// <summary>
        /// Artifact search lists visits: four fixed columns, then one Name column per user field
        /// whose client label is non-blank, by the same rule as the demographic controls. With all
        /// five labels set there are 9 columns; with none, 4.
        /// </summary>
        private static SearchingConfiguration CreateArtifactSearchingConfiguration(Labels clientLabels)
        {
            var columns = new List<Column>
            {
                CreateColumn(PatientVisitField.AppointmentDate.ToField(), FieldDataType.Date),
                CreateColumn(PatientVisitField.AppointmentTime.ToField(), FieldDataType.Time),
                CreateColumn(PatientVisitField.Description.ToField(), FieldDataType.Name),
                CreateColumn(PatientVisitField.OrderNumber.ToField(), FieldDataType.Name)
            };

            // Same rule as the demographic helper: blank labels skip the field, and a kept field
            // becomes a Name column without its label.
            void AddUserFieldColumn(Field field, FieldDataType dateType, string label)
            {
                if (string.IsNullOrWhiteSpace(label))
                {
                    return;
                }
                var column = CreateColumn(field, FieldDataType.Name);
                columns.Add(column);
            }

            AddUserFieldColumn(PatientVisitField.UserField1.ToField(), FieldDataType.Name, clientLabels.UserField1);
            AddUserFieldColumn(PatientVisitField.UserField2.ToField(), FieldDataType.Name, clientLabels.UserField2);
            AddUserFieldColumn(PatientVisitField.UserField3.ToField(), FieldDataType.Name, clientLabels.UserField3);
            AddUserFieldColumn(PatientVisitField.UserField4.ToField(), FieldDataType.Name, clientLabels.UserField4);
            AddUserFieldColumn(PatientVisitField.UserField5.ToField(), FieldDataType.Name, clientLabels.UserField5);

            // Patient identity fields are given only as ReadOnlyCriteria; this builder sets no
            // editable Criteria list.
            return new SearchingConfiguration
            {
                Sources = new List<string> { "PatientVisit" },
                Columns = columns,
                Target = "PatientVisit",
                ReadOnlyCriteria = new List<Criterion>
                {
                    CreateCriterion(PatientField.Id.ToField(), FieldDataType.Name),
                    CreateCriterion(PatientField.LastName.ToField(), FieldDataType.Name),
                    CreateCriterion(PatientField.FirstName.ToField(), FieldDataType.Name),
                    CreateCriterion(PatientField.Gender.ToField(), FieldDataType.Name),
                    CreateCriterion(PatientField.Birthdate.ToField(), FieldDataType.Date)
                }
            };
        }

        /// <summary>
        /// Name and Description are fixed text. The section builders run in the order listed, and
        /// clientLabels is read by the demographic and artifact builders but not by the patient
        /// search builder.
        /// </summary>
        public static Configuration CreateDefaultInSyncHeaderConfiguration(Labels clientLabels)
        {
            return new Configuration
            {
                Name = "InSync System Default",
                Description = "InSync System Default Header Configuration",
                Demographics = CreateDemographicConfiguration(clientLabels),
                PatientSearching = CreatePatientSearchingConfiguration(),
                ArtifactSearching = CreateArtifactSearchingConfiguration(clientLabels)
            };
        }
    }
}
