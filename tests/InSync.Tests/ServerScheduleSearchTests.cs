using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.HeaderConfigurations;
using Solridex.InSync.ServiceProxy.Containers;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.Model.HeaderConfiguration.Searching;
using Xunit;
using static Solridex.InSync.Tests.ServerFixture;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The schedule, the artifact searches and the visits' dictation counts against the stand-in,
	/// signed in as jdoe, with the queries App builds.
	/// </summary>
	public class ServerScheduleSearchTests : IClassFixture<ServerFixture>
	{
		static readonly DateTime ScheduleDate = DateTime.Today;

		readonly ServerFixture fixture;

		public ServerScheduleSearchTests(ServerFixture fixture)
		{
			this.fixture = fixture;
		}

		async Task<(ServiceProxy.ServiceProxy Proxy, ISessionToken Token, ServiceResponseUserData User, Uri ArtifactSearchURL)> SignInAsync()
		{
			var ct = CancellationToken.None;
			var proxy = await fixture.ProxyAsync();
			var login = await proxy.LoginAsync("NORTHWIND", "jdoe", Secure("Dictate2024"), null, "InSync", AppVersion, Workstation, ct);
			var token = await proxy.UserSessionLoginAsync(ClientId, login, AppVersion, Workstation, ct);
			var user = await proxy.GetUserAsync(token, token.UserURL, ct);
			var client = await proxy.GetClientAsync(token, user.ClientURL, ct);
			return (proxy, token, user, client.ArtifactSearchURL);
		}

		/// <summary>
		/// The header filters of QueryArtifactsAsync: the dictation's clinician, location and
		/// document type.
		/// </summary>
		static List<FieldData> HeaderFilters(Uri clinician, Uri location, Uri documentType)
		{
			return new[] { (HeaderFieldProperty.Clinician, clinician), (HeaderFieldProperty.Location, location), (HeaderFieldProperty.DocumentType, documentType) }
				.Select(i => new FieldData { Field = new HeaderField { Property = i.Item1 }.ToField(), Data = new UriData { Data = i.Item2 } })
				.ToList();
		}

		/// <summary>
		/// The day's visits of the user, with the columns SearchScheduleAppointmentsAsync reads here,
		/// each read with its AppointmentFieldVisitor.
		/// </summary>
		static async Task<List<(Uri Id, LegacyAppointment Appointment)>> SearchScheduleAsync(ServiceProxy.ServiceProxy proxy, ISessionToken token, Uri userId, Uri artifactSearchURL)
		{
			var rows = await proxy.PostArtifactSearchAsync(new Query
			{
				Sources = new List<string> { "PatientVisit" },
				Columns = new List<Field> { PatientVisitField.SchedulingResource.ToField(), PatientVisitField.DictationCount.ToField() },
				Parameters = new List<QueryParameterFieldData>
				{
					new QueryParameterFieldData { Field = PatientVisitField.SchedulingResource.ToField(), Data = new UriData { Data = userId } },
					new QueryParameterFieldData { Field = PatientVisitField.AppointmentDate.ToField(), Data = new DateData { Data = ScheduleDate } },
				},
			}, artifactSearchURL, token, CancellationToken.None);
			return rows.Select(row =>
			{
				var visitor = new AppointmentFieldVisitor();
				row.Content.Fields.ForEach(i => i.Field.ApplyVisitor(visitor, i.Data));
				return (row.Id, visitor.Appointment);
			}).ToList();
		}

		/// <summary>
		/// Patients carry no header values, so the filters leave them all; visits are kept only at
		/// the dictation's location and for a clinician whose scheduling resource they are.
		/// </summary>
		[Fact]
		public async Task HeaderFiltersNarrowVisitsAndLeavePatients()
		{
			var (proxy, token, user, artifactSearchURL) = await SignInAsync();
			Func<string, Uri, Uri, Task<IEnumerable<HeaderConfigurationSearchRowContainer>>> search = (source, clinician, location) => proxy.PostArtifactSearchAsync(new Query
			{
				Sources = new List<string> { source },
				Columns = new List<Field> { PatientField.FullName.ToField() },
				Parameters = new List<QueryParameterFieldData> { new QueryParameterFieldData { Field = PatientField.LastName.ToField(), Data = new TextData { Data = "roe" } } },
				Filters = HeaderFilters(clinician, location, fixture.Url("DocumentTypes/1")),
			}, artifactSearchURL, token, CancellationToken.None);

			var patients = await search("Patient", user.Id, fixture.Url("Locations/1"));
			var visits = await search("PatientVisit", user.Id, fixture.Url("Locations/1"));
			var otherClinician = await search("PatientVisit", fixture.Url("Users/2"), fixture.Url("Locations/1"));

			Assert.Equal(new[] { "Jane Roe", "Peter Roeder" }, patients.Select(i => ((TextData)i.Content.Fields.Single().Data).Data));
			Assert.Equal(new[] { fixture.Url("Visits/1") }, visits.Select(i => i.Content.Id));
			Assert.Empty(otherClinician);
		}

		/// <summary>
		/// The schedule searched with jdoe's user id holds the day's visits, each on one of the
		/// user's scheduling resources, which DoFilterSchedule requires.
		/// </summary>
		[Fact]
		public async Task TheScheduleHoldsVisitsOnTheUsersResources()
		{
			var (proxy, token, user, artifactSearchURL) = await SignInAsync();
			var resources = (await proxy.GetUserResourcesAsync(token, user.ResourcesURL, CancellationToken.None)).Select(i => i.Id).ToList();

			var schedule = await SearchScheduleAsync(proxy, token, user.Id, artifactSearchURL);

			Assert.Equal(new[] { fixture.Url("Visits/1"), fixture.Url("Visits/2") }, schedule.Select(i => i.Id));
			Assert.All(schedule, i => Assert.Contains(i.Appointment.Resource.Id, resources));
		}

		/// <summary>
		/// A dictation posted as the upload posts it, naming its appointment, marks the visit as
		/// dictated once its audio is in.
		/// </summary>
		[Fact]
		public async Task APostedDictationRaisesItsVisitsCount()
		{
			var ct = CancellationToken.None;
			var (proxy, token, user, artifactSearchURL) = await SignInAsync();
			var visit = fixture.Url("Visits/2");
			Func<Task<bool?>> hasDictation = async () => (await SearchScheduleAsync(proxy, token, user.Id, artifactSearchURL)).Single(i => i.Id == visit).Appointment.HasDictation;
			var device = (await proxy.GetDeviceAsync(null, Workstation, false, false, ct)).Data;
			Assert.False(await hasDictation());

			var dictation = await proxy.PostDictationAsync(device.DeviceSessionToken, device.DictationsUri, ModelFactory.Create(new InSyncDictationInfo
			{
				Appointment = visit,
				User = user.Id,
				DocumentType = fixture.Url("DocumentTypes/1"),
				DateDictated = DateTimeOffset.Now,
			}), ct);
			await proxy.UploadDictationAsync(device.DeviceSessionToken, dictation.Data.EditMediaLink, "audio/wav", new MemoryStream(new byte[] { 82, 73, 70, 70 }), ct);

			Assert.True(await hasDictation());
		}
	}
}
