// Stand-in for the ShadowSync server, which can't be had here: its searches. Each takes the search
// posted in an Atom entry and filters the data held: patients, visits and orders (artifact
// search, answered as 021 search rows), header configurations, transcriptions (workflow search)
// and document templates.
using Solridex.Atom;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.Model.HeaderConfiguration.Searching;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ShadowSyncServer
{
    public partial class Server
    {
        /// <summary>
        /// A record an artifact search can find, with the patient, visit and order it belongs to.
        /// </summary>
        private class Artifact
        {
            public string Source { get; set; }
            public Uri Id { get; set; }
            public Patient Patient { get; set; }
            public PatientVisit Visit { get; set; }
            public PatientOrder Order { get; set; }
        }

        private IEnumerable<Artifact> Artifacts(string source)
        {
            switch (source)
            {
                case "Patient":
                    return store.Patients.Select(i => new Artifact { Source = source, Id = i.Id, Patient = i });
                case "PatientVisit":
                    return store.Visits.Select(i => new Artifact { Source = source, Id = i.Id, Patient = store.Patients.FirstOrDefault(p => p.Id == i.Patient), Visit = i });
                case "Order":
                    return store.Orders.Select(i => new Artifact { Source = source, Id = i.Id, Patient = store.Patients.FirstOrDefault(p => p.Id == i.Patient), Visit = store.Visits.FirstOrDefault(v => v.Id == i.Appointment), Order = i });
                default:
                    return Enumerable.Empty<Artifact>();
            }
        }

        /// <summary>
        /// The records of the query's sources whose fields match every parameter and filter, one
        /// row each with the asked-for columns and links to its patient, visit and order.
        /// </summary>
        private async Task<HttpResponseMessage> PostArtifactSearchAsync(Call call)
        {
            var query = await ReadContentAsync<Query>(call.Request, headerConfigurationSerializer);
            var visitor = new ArtifactFieldVisitor(store);
            var conditions = (query.Parameters ?? new List<QueryParameterFieldData>()).Concat<FieldData>(query.Filters ?? new List<FieldData>()).ToList();

            var entries = (query.Sources ?? new List<string>())
                .SelectMany(Artifacts)
                .Where(artifact => conditions.All(i =>
                {
                    // A header field the data holds no value for narrows nothing.
                    var actual = i.Field.ApplyVisitor(visitor, artifact);
                    return actual == null && i.Field.Source == "Header" || Matches(actual, i.Data);
                }))
                .Select(artifact =>
                {
                    var row = new Row
                    {
                        Id = artifact.Id,
                        Source = artifact.Source,
                        Fields = (query.Columns ?? new List<Field>())
                            .Select(i => new FieldData { Field = i, Data = i.ApplyVisitor(visitor, artifact) })
                            .Where(i => i.Data != null)
                            .ToList(),
                    };
                    return Entry(artifact.Id, artifact.Source, HeaderModel(row, "Row"),
                        new Link(artifact.Id, "alternate"),
                        artifact.Patient == null ? null : new Link(artifact.Patient.Id, "related", "Patient"),
                        artifact.Visit == null ? null : new Link(artifact.Visit.Id, "related", "Patient Visit"),
                        artifact.Order == null ? null : new Link(artifact.Order.Id, "related", "Patient Order"));
                });

            return await AtomAsync(Feed(call.Url, "Artifacts", entries));
        }

        /// <summary>
        /// Text matches from its start whatever the case, a date matches the day, a user matches
        /// the scheduling resources that are theirs; other values must be equal. A parameter
        /// without a value matches anything.
        /// </summary>
        private bool Matches(IData actual, IData wanted)
        {
            switch (wanted)
            {
                case null:
                    return true;
                case TextData text:
                    return text.Data == null || actual is TextData actualText && actualText.Data != null && actualText.Data.StartsWith(text.Data, StringComparison.OrdinalIgnoreCase);
                case DateData date:
                    return date.Data == null || actual is DateData actualDate && actualDate.Data?.Date == date.Data.Value.Date;
                case UriData link:
                    return Equals(actual, wanted) || actual is UriData actualLink && store.FindUser(link.Data)?.Resources.Contains(actualLink.Data) == true;
                default:
                    return Equals(actual, wanted);
            }
        }

        /// <summary>
        /// The header configurations whose criteria the posted criteria meet (a criterion left
        /// open meets anything), the most specific first.
        /// </summary>
        private async Task<HttpResponseMessage> PostHeaderConfigurationSearchAsync(Call call)
        {
            var criteria = await ReadContentAsync<SelectionCriteria>(call.Request, headerConfigurationSerializer);

            var entries = store.HeaderConfigurations
                .Select((item, index) => (item.Criteria, Index: index))
                .Where(i => Fits(i.Criteria.Client, criteria.Client) && Fits(i.Criteria.User, criteria.User) && Fits(i.Criteria.DocumentType, criteria.DocumentType) && Fits(i.Criteria.Location, criteria.Location))
                .OrderByDescending(i => new[] { i.Criteria.Client, i.Criteria.User, i.Criteria.DocumentType, i.Criteria.Location }.Count(c => c != null))
                .Select(i => HeaderConfigurationEntry(i.Index));

            return await AtomAsync(Feed(call.Url, "Header Configurations", entries));
        }

        private static bool Fits(Uri required, Uri given) => required == null || required == given;

        /// <summary>
        /// The transcriptions that meet every criterion given.
        /// </summary>
        private async Task<HttpResponseMessage> PostWorkflowSearchAsync(Call call)
        {
            var search = await ReadContentAsync<WorkflowSearch>(call.Request);

            var entries = store.Transcriptions
                .Where(record =>
                {
                    var transcription = record.Transcription;
                    return (search.TID == null || transcription.Id == search.TID) &&
                        (search.ReceiptCode == null || transcription.ReceiptCode == search.ReceiptCode) &&
                        (search.Clinician == null || transcription.User?.Id == search.Clinician) &&
                        (search.WorkType == null || transcription.WorkType?.Id == search.WorkType) &&
                        (search.Location == null || transcription.Location?.Id == search.Location) &&
                        (search.Patient?.Code == null || transcription.Patient?.Code == search.Patient.Code) &&
                        (search.Patient?.Id == null || transcription.Patient?.Id == search.Patient.Id) &&
                        InRange(transcription.DateDictated, search.DateDictated) &&
                        InRange(transcription.AppointmentDate, search.AppointmentDate);
                })
                .Select(TranscriptionEntry);

            return await AtomAsync(Feed(call.Url, "Transcriptions", entries));
        }

        private static bool InRange(DateTimeOffset? value, DateRangeConstruct range)
        {
            return range == null || value != null && (range.Start == null || value >= range.Start) && (range.End == null || value <= range.End);
        }

        /// <summary>
        /// The document templates for the posted client, document type, location and user; a
        /// template that leaves one of them open serves any.
        /// </summary>
        private async Task<HttpResponseMessage> PostDocumentTemplateSearchAsync(Call call)
        {
            var wanted = await ReadContentAsync<DocumentTemplateInfo>(call.Request);

            var entries = store.Templates
                .Where(i => Fits(i.Info.Client, wanted.Client) && Fits(i.Info.DocumentType, wanted.DocumentType) && Fits(i.Info.Location, wanted.Location) && Fits(i.Info.User, wanted.User))
                .Select(TemplateEntry);

            return await AtomAsync(Feed(call.Url, "Document Templates", entries));
        }

        /// <summary>
        /// The value of a field of an artifact, in the kind of data the field carries; null when
        /// the artifact has no such value.
        /// </summary>
        private class ArtifactFieldVisitor : IFieldVisitor<IData, Artifact>
        {
            private readonly Store store;

            public ArtifactFieldVisitor(Store store)
            {
                this.store = store;
            }

            private static IData Text(string value) => value == null ? null : new TextData { Data = value };

            private static IData Date(DateTimeOffset? value) => value == null ? null : new DateData { Data = value.Value.Date };

            private static IData Moment(DateTimeOffset? value) => value == null ? null : new MomentData { Data = value };

            private static IData Time(DateTimeOffset? value) => value == null ? null : new TimeData { Data = value.Value.TimeOfDay };

            private static IData Link(Uri value) => value == null ? null : new UriData { Data = value };

            /// <summary>
            /// The clinician of an artifact is its visit's scheduling resource, its location the
            /// visit's location.
            /// </summary>
            public IData Visit(HeaderField field, Artifact artifact)
            {
                switch (field.Property)
                {
                    case HeaderFieldProperty.Clinician:
                        return Link(artifact.Visit?.ScheduleResource);
                    case HeaderFieldProperty.Location:
                        return Link(artifact.Visit?.Location);
                    default:
                        return null;
                }
            }

            public IData Visit(UnknownField field, Artifact artifact) => null;

            public IData Visit(PatientField field, Artifact artifact)
            {
                var patient = artifact.Patient;
                if (patient == null)
                {
                    return null;
                }

                switch (field.Property)
                {
                    case PatientFieldProperty.Id:
                        return Text(patient.Code);
                    case PatientFieldProperty.FullName:
                        return Text(patient.Name?.FullName);
                    case PatientFieldProperty.FirstName:
                        return Text(patient.Name?.First);
                    case PatientFieldProperty.LastName:
                        return Text(patient.Name?.Last);
                    case PatientFieldProperty.Gender:
                        return Text(patient.Gender);
                    case PatientFieldProperty.Birthdate:
                        return Date(patient.Birthdate);
                    case PatientFieldProperty.AppointmentDate:
                        return Date(artifact.Visit?.AppointmentDate ?? patient.AppointmentDate);
                    case PatientFieldProperty.Time:
                        return Time(artifact.Visit?.AppointmentDate ?? patient.AppointmentDate);
                    default:
                        return null;
                }
            }

            public IData Visit(PatientVisitField field, Artifact artifact)
            {
                var visit = artifact.Visit;
                if (visit == null)
                {
                    return null;
                }

                switch (field.Property)
                {
                    case PatientVisitFieldProperty.URI:
                        return Link(visit.Id);
                    case PatientVisitFieldProperty.AccountNumber:
                        return Text(visit.AccountNumber);
                    case PatientVisitFieldProperty.AdmitDate:
                        return Date(visit.AdmitDate);
                    case PatientVisitFieldProperty.DischargeDate:
                        return Date(visit.DischargeDate);
                    case PatientVisitFieldProperty.AppointmentDate:
                        return Date(visit.AppointmentDate);
                    case PatientVisitFieldProperty.AppointmentDateAndTime:
                        return Moment(visit.AppointmentDate);
                    case PatientVisitFieldProperty.AppointmentTime:
                        return Time(visit.AppointmentDate);
                    case PatientVisitFieldProperty.AdmittingPhysician:
                        return Text(visit.AdmittingPhysician);
                    case PatientVisitFieldProperty.AttendingPhysician:
                        return Text(visit.AttendingPhysician);
                    case PatientVisitFieldProperty.ConsultingPhysician:
                        return Text(visit.ConsultingPhysician);
                    case PatientVisitFieldProperty.PrimaryCarePhysician:
                        return Text(visit.PrimaryCarePhysician);
                    case PatientVisitFieldProperty.ReferringPhysician:
                        return Text(visit.ReferringPhysician);
                    case PatientVisitFieldProperty.Bed:
                        return Text(visit.Bed);
                    case PatientVisitFieldProperty.Floor:
                        return Text(visit.Floor);
                    case PatientVisitFieldProperty.ClientLocationId:
                        return Link(visit.Location);
                    case PatientVisitFieldProperty.ClientLocationName:
                        return Text(store.Locations.FirstOrDefault(i => i.Id == visit.Location)?.Name);
                    case PatientVisitFieldProperty.Description:
                        return Text(visit.Description);
                    case PatientVisitFieldProperty.OrderNumber:
                        return Text(visit.OrderNumber);
                    case PatientVisitFieldProperty.PatientAge:
                        var birthdate = artifact.Patient?.Birthdate;
                        var on = visit.AppointmentDate ?? DateTimeOffset.Now;
                        return birthdate == null ? null : new IntegerData { Data = on.Year - birthdate.Value.Year - (on.DayOfYear < birthdate.Value.DayOfYear ? 1 : 0) };
                    case PatientVisitFieldProperty.PatientClass:
                        return Text(visit.PatientClass);
                    case PatientVisitFieldProperty.PatientType:
                        return Text(visit.PatientType);
                    case PatientVisitFieldProperty.SchedulingResource:
                        return Link(visit.ScheduleResource);
                    case PatientVisitFieldProperty.SchedulingResourceName:
                        return Text(store.FindUser(visit.ScheduleResource)?.User.Name?.FullName ?? store.Resources.FirstOrDefault(i => i.Id == visit.ScheduleResource)?.Name);
                    case PatientVisitFieldProperty.DictationCount:
                        return visit.DictationCount == null ? null : new IntegerData { Data = visit.DictationCount };
                    case PatientVisitFieldProperty.UserField1:
                        return Text(visit.UserField1);
                    case PatientVisitFieldProperty.UserField2:
                        return Text(visit.UserField2);
                    case PatientVisitFieldProperty.UserField3:
                        return Text(visit.UserField3);
                    case PatientVisitFieldProperty.UserField4:
                        return Text(visit.UserField4);
                    case PatientVisitFieldProperty.UserField5:
                        return Text(visit.UserField5);
                    default:
                        return null;
                }
            }

            public IData Visit(OrderField field, Artifact artifact)
            {
                var order = artifact.Order;
                if (order == null)
                {
                    return null;
                }

                switch (field.Property)
                {
                    case OrderFieldProperty.URI:
                        return Link(order.Id);
                    case OrderFieldProperty.OrderNumber:
                        return Text(order.OrderNumber);
                    case OrderFieldProperty.AccessionNumber:
                        return Text(order.AccessionNumber);
                    case OrderFieldProperty.Description:
                        return Text(order.Description);
                    case OrderFieldProperty.OrderingPhysician:
                        return Text(order.OrderingPhysician);
                    case OrderFieldProperty.OrderStatus:
                        return Text(order.OrderStatusCode);
                    case OrderFieldProperty.DateObserved:
                        return Moment(order.DateObserved);
                    default:
                        return null;
                }
            }
        }
    }
}
