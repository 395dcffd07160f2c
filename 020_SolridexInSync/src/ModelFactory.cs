/*
 * Maps between the app's view models, the InSync entity and preference types and the DictationInfo
 * dictation model through static Create overloads picked by argument type, plus CreateOrder. Each
 * method builds a new object by copying properties one by one, keeps no state and needs no call
 * order. Dictations move both ways between DictationInfo and InSyncDictationInfo. A
 * recorded-dictation view model becomes a new InSyncDictationInfo whose missing fields can be
 * filled from its appointment and patient. Login details are encrypted with a caller-supplied
 * CryptoProvider before they go into a Login preference object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solridex.Encryption;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.Connections.Entities;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.ViewModels;
using Solridex.ShadowSync.Model;
using Login = Solridex.InSync.Subsystems.Preferences.Login;

namespace Solridex.InSync
{
    public static class ModelFactory
    {
        /// <summary>
        /// Copies a DictationInfo into a new InSyncDictationInfo. The source's Patient value lands
        /// in PatientCode. The order number and five user fields come from the optional Data block,
        /// so when Data is null they all come out null rather than throwing. Orders, FilePath,
        /// PatientID and other unlisted fields keep their defaults, which is why
        /// AddPackagesToCacheAsync sets FilePath and PatientID after calling this.
        /// </summary>
        public static InSyncDictationInfo Create(DictationInfo dictationInfo)
        {
            // Rejects a null source up front. Most other overloads here would instead fail on
            // their first property access, and the Login overload returns null.
            if (dictationInfo == null) { throw new ArgumentNullException(); }

            return new InSyncDictationInfo
            {
                Id = dictationInfo.Id,
                AccountNumber = dictationInfo.AccountNumber,
                AudioFilePath = dictationInfo.AudioFilePath,
                Appointment = dictationInfo.Appointment,
                AppointmentDate = dictationInfo.AppointmentDate,
                Client = dictationInfo.Client,
                DateDictated = dictationInfo.DateDictated,
                DictationLength = dictationInfo.DictationLength,
                DictationSource = dictationInfo.DictationSource,
                DocumentType = dictationInfo.DocumentType,
                InTouchFileRateId = dictationInfo.InTouchFileRateId,
                IsStat = dictationInfo.IsStat,
                Location = dictationInfo.Location,
                PatientCode = dictationInfo.Patient,
                ReceiptCode = dictationInfo.ReceiptCode,
                SourceMachineName = dictationInfo.SourceMachineName,
                User = dictationInfo.User,
                OrderNumber = dictationInfo.Data?.OrderNumber,
                UserField1 = dictationInfo.Data?.UserField1,
                UserField2 = dictationInfo.Data?.UserField2,
                UserField3 = dictationInfo.Data?.UserField3,
                UserField4 = dictationInfo.Data?.UserField4,
                UserField5 = dictationInfo.Data?.UserField5
            };
        }

        /// <summary>
        /// Reverse of the mapping above: PatientCode goes back into Patient. The order number and
        /// user fields are always packed into a fresh UserFieldsConstruct, so the result's Data is
        /// never null even when every field in it is. A null argument throws on the first property
        /// read.
        /// </summary>
        public static DictationInfo Create(InSyncDictationInfo insyncDictationInfo)
        {
            var @object = new DictationInfo
            {
                Appointment = insyncDictationInfo.Appointment,
                AppointmentDate = insyncDictationInfo.AppointmentDate,
                AudioFilePath = insyncDictationInfo.AudioFilePath,
                Client = insyncDictationInfo.Client,
                DateDictated = insyncDictationInfo.DateDictated,
                DictationLength = insyncDictationInfo.DictationLength,
                DictationSource = insyncDictationInfo.DictationSource,
                DocumentType = insyncDictationInfo.DocumentType,
                Id = insyncDictationInfo.Id,
                InTouchFileRateId = insyncDictationInfo.InTouchFileRateId,
                IsStat = insyncDictationInfo.IsStat,
                Location = insyncDictationInfo.Location,
                Patient = insyncDictationInfo.PatientCode,
                ReceiptCode = insyncDictationInfo.ReceiptCode,
                SourceMachineName = insyncDictationInfo.SourceMachineName,
                User = insyncDictationInfo.User,
                AccountNumber = insyncDictationInfo.AccountNumber,
                Data = new UserFieldsConstruct
                {
                    OrderNumber = insyncDictationInfo.OrderNumber,
                    UserField1 = insyncDictationInfo.UserField1,
                    UserField2 = insyncDictationInfo.UserField2,
                    UserField3 = insyncDictationInfo.UserField3,
                    UserField4 = insyncDictationInfo.UserField4,
                    UserField5 = insyncDictationInfo.UserField5
                }
            };

            // Orders are reduced to their Id alone. When the source has no Orders list, the
            // result's Orders is not assigned at all, so it keeps whatever DictationInfo gives it
            // by default.
            var orders = insyncDictationInfo.Orders;
            if (orders != null) { @object.Orders = orders.Select(i => new DictationOrderInfo { Id = i.Id }).ToList(); }

            return @object;
        }

        /// <summary>
        /// Flattens the selected client, user, document type and location into their Ids. Any
        /// selection left null becomes a null Id instead of throwing, and IsStat is copied as is.
        /// </summary>
        public static DeviceFolderConfigurationOption Create(
            DeviceFolderConfigurationOptionViewModel deviceFolderConfigurationOptionViewModel)
        {
            return new DeviceFolderConfigurationOption
            {
                ClientId = deviceFolderConfigurationOptionViewModel.Client == null
                    ? null
                    : deviceFolderConfigurationOptionViewModel.Client.Id,
                UserId = deviceFolderConfigurationOptionViewModel.User == null
                    ? null
                    : deviceFolderConfigurationOptionViewModel.User.Id,
                DocumentId = deviceFolderConfigurationOptionViewModel.DocumentType == null
                    ? null
                    : deviceFolderConfigurationOptionViewModel.DocumentType.Id,
                LocationId = deviceFolderConfigurationOptionViewModel.Location == null
                    ? null
                    : deviceFolderConfigurationOptionViewModel.Location.Id,
                IsStat = deviceFolderConfigurationOptionViewModel.IsStat
            };
        }

        public static DeviceFolder Create(DeviceFolderViewModel deviceFolderViewModel)
        {
            return new DeviceFolder
            {
                Id = deviceFolderViewModel.Id,
                Name = deviceFolderViewModel.Name,
                Description = deviceFolderViewModel.Description
            };
        }

        /// <summary>
        /// The view model's Id becomes the device Identifier. RootFolder is set to null here, so a
        /// folder tree has to be attached to the returned Device separately when one is needed.
        /// </summary>
        public static Device Create(DeviceViewModel deviceViewModel)
        {
            return new Device
            {
                Identifier = deviceViewModel.Id,
                TypeId = deviceViewModel.TypeId,
                IsConfigured = deviceViewModel.IsConfigured,
                PrintsDictationLog = deviceViewModel.PrintsDictationLog,
                ShowsDictationLog = deviceViewModel.ShowsDictationLog,
                RootFolder = null
            };
        }

        /// <summary>
        /// Builds a new dictation record for a recording made inside the app. With coalesceFields
        /// true, values missing on the view model are filled from the linked appointment and
        /// patient; with it false, only the view model's own values are used. The record is always
        /// flagged IsInternalRecording with ContentType AUDIO/X-WAV and has a null Id. It takes the
        /// current time as DateDictated when the view model has none.
        /// </summary>
        public static InSyncDictationInfo Create(RecordedDictationViewModel viewModel, bool coalesceFields)
        {
            // AudioFilePath holds a bare file name: the directory and original extension of
            // viewModel.FileName are dropped. Whatever DictationFileMimeTypes.GetName returns for
            // the AUDIO/X-WAV type is applied as the extension. The full original path is kept
            // separately in FilePath below.
            var wavFileName = System.IO.Path.ChangeExtension(
                System.IO.Path.GetFileNameWithoutExtension(viewModel.FileName),
                Common.DictationFileMimeTypes.GetName("AUDIO/X-WAV"));

            var account = viewModel.AccountNumber;
            DateTimeOffset? appointmentDate;
            string orderNumber;
            string userField1;
            string userField2;
            string userField3;
            string userField4;
            string userField5;

            string patient;

            if (coalesceFields)
            {
                var patientViewModel = viewModel.Patient;
                var appointment = viewModel.Appointment;
                var patientUF = patientViewModel?.UserFields;
                var appointmentUF = appointment?.UserFields;

                // Each of these three fields has a single fallback: the patient code falls back to
                // the patient view model's Code, and the appointment date and account number fall
                // back to the appointment. The ?. operators make a missing patient or appointment
                // yield null rather than throw.
                patient = viewModel.PatientCode ?? patientViewModel?.Code;
                appointmentDate = viewModel.AppointmentDate ?? appointment?.AppointmentDate;
                account = viewModel.AccountNumber ?? appointment?.AccountNumber;

                // The order number and user fields try three sources in order: view model,
                // appointment user fields, patient user fields. Example: with the view model's
                // OrderNumber null, the appointment's "A1" and the patient's "P1", the result is
                // "A1". If the appointment's is also null, the result is "P1".
                orderNumber = viewModel.OrderNumber ?? appointmentUF?.OrderNumber ?? patientUF?.OrderNumber;
                userField1 = viewModel.UserField1 ?? appointmentUF?.UserField1 ?? patientUF?.UserField1;
                userField2 = viewModel.UserField2 ?? appointmentUF?.UserField2 ?? patientUF?.UserField2;
                userField3 = viewModel.UserField3 ?? appointmentUF?.UserField3 ?? patientUF?.UserField3;
                userField4 = viewModel.UserField4 ?? appointmentUF?.UserField4 ?? patientUF?.UserField4;
                userField5 = viewModel.UserField5 ?? appointmentUF?.UserField5 ?? patientUF?.UserField5;
            }
            else
            {
                // Without coalescing, every value is taken verbatim from the view model, nulls
                // included.
                patient = viewModel.PatientCode;
                account = viewModel.AccountNumber;
                appointmentDate = viewModel.AppointmentDate;
                orderNumber = viewModel.OrderNumber;
                userField1 = viewModel.UserField1;
                userField2 = viewModel.UserField2;
                userField3 = viewModel.UserField3;
                userField4 = viewModel.UserField4;
                userField5 = viewModel.UserField5;
            }

            // Fields this method has no source for are set to null explicitly. Client is taken
            // from the selected user's client, so with no user both Client and User are null.
            // DictationStatus is stored as the text returned by GetDisplayName.
            var inSyncDictationInfo = new InSyncDictationInfo
            {
                AppointmentDate = appointmentDate,
                Client = viewModel.User?.Client?.Id,
                Appointment = viewModel.Appointment?.Id,
                AudioFilePath = wavFileName,
                DateDictated = viewModel.DateDictated ?? DateTimeOffset.Now,
                DictationLength = viewModel.DictationLength,
                DictationSource = null,
                DocumentType = viewModel.DocumentType?.Id,
                IsStat = viewModel.IsStat,
                Location = viewModel.Location?.Id,
                PatientCode = patient,
                SourceMachineName = viewModel.SourceMachine,
                User = viewModel.User?.Id,
                DateSent = null,
                DateStatusUpdated = null,
                Deleted = null,
                DictationStatus = viewModel.DictationStatus.GetDisplayName(),
                DictationUri = null,
                DictationFileUri = null,
                FilePath = viewModel.FileName,
                InTouchFileRateId = null,
                IsPrimary = viewModel.IsPrimary,
                PatientID = viewModel.Patient?.Id,
                ReceiptCode = null,
                TranscriptionID = null,
                TranscriptionUri = null,
                DeviceIdentifier = null,
                IsInternalRecording = true,
                ContentType = "AUDIO/X-WAV",

                AccountNumber = account,
                OrderNumber = orderNumber,

                UserField1 = userField1,
                UserField2 = userField2,
                UserField3 = userField3,
                UserField4 = userField4,
                UserField5 = userField5,

                TrackDictation = viewModel.TrackDictation,

                Id = null,

                PatientFullName = viewModel.Patient?.Name?.FullName,
                IsRecordingComplete = viewModel.IsRecordingComplete
            };

            // Orders is always a fresh list, empty when the view model has no orders, and each
            // order is copied field by field. viewModel.Orders itself has to be non-null or the
            // loop throws.
            inSyncDictationInfo.Orders = new List<InSyncOrderInfo>();
            foreach (var order in viewModel.Orders)
            {
                inSyncDictationInfo.Orders.Add(new InSyncOrderInfo
                {
                    AccessionNumber = order.AccessionNumber,
                    AccountNumber = order.AccountNumber,
                    DateObserved = order.DateObserved,
                    DateRequested = order.DateRequested,
                    Description = order.Description,
                    Id = order.Id,
                    ItemCode = order.ItemCode,
                    Notes = order.Notes,
                    OrderingPhysician = order.OrderingPhysician,
                    OrderNumber = order.OrderNumber,
                    OrderStatusCode = order.OrderStatusCode,
                    UserField1 = order.UserField1,
                    UserField2 = order.UserField2,
                    UserField3 = order.UserField3,
                    UserField4 = order.UserField4,
                    UserField5 = order.UserField5
                });
            }

            return inSyncDictationInfo;
        }

        /// <summary>
        /// Copies the same sixteen order fields that the recording mapping above copies from each
        /// view-model order, here into a PatientOrder.
        /// </summary>
        public static PatientOrder CreateOrder(InSyncOrderInfo order)
        {
            return new PatientOrder
            {
                AccessionNumber = order.AccessionNumber,
                AccountNumber = order.AccountNumber,
                DateObserved = order.DateObserved,
                DateRequested = order.DateRequested,
                Description = order.Description,
                Id = order.Id,
                ItemCode = order.ItemCode,
                Notes = order.Notes,
                OrderingPhysician = order.OrderingPhysician,
                OrderNumber = order.OrderNumber,
                OrderStatusCode = order.OrderStatusCode,
                UserField1 = order.UserField1,
                UserField2 = order.UserField2,
                UserField3 = order.UserField3,
                UserField4 = order.UserField4,
                UserField5 = order.UserField5
            };
        }

        public static ClientUserContactInfo Create(ContactInfo contactInfo)
        {
            return new ClientUserContactInfo
            {
                Email = contactInfo.Email
            };
        }

        /// <summary>
        /// A SortPriority of int.MaxValue is turned into null and every other value passes through.
        /// So 5 stays 5, while int.MaxValue becomes null.
        /// </summary>
        public static Server Create(ServerViewModel server)
        {
            return new Server
            {
                Id = server.Id,
                Name = server.Name,
                Address = server.Address,
                SortPriority = server.SortPriority == int.MaxValue ? default(int?) : server.SortPriority,
                IsHidden = server.IsHidden
            };
        }

        /// <summary>
        /// Returns null when there are no credentials. Client name, user name and refresh token are
        /// each encrypted with authenticationEncryptor when present and left null otherwise.
        /// UserId, LastLogin and the two remember flags are copied unencrypted.
        /// </summary>
        public static Login Create(LoginCredentialsViewModel loginCredentialsViewModel, CryptoProvider authenticationEncryptor)
        {
            if (loginCredentialsViewModel == null) { return null; }

            var clientName = loginCredentialsViewModel.ClientName == null
                ? null
                : authenticationEncryptor.Encrypt(loginCredentialsViewModel.ClientName);
            var loginName = loginCredentialsViewModel.UserName == null
                ? null
                : authenticationEncryptor.Encrypt(loginCredentialsViewModel.UserName);
            var refreshToken = loginCredentialsViewModel.RefreshToken == null
                ? null
                : authenticationEncryptor.Encrypt(loginCredentialsViewModel.RefreshToken);
            // A null or zero-length password gives null. Otherwise the password is read out as
            // plain text through NetworkCredential.Password and encrypted. It is then wrapped
            // again through a second NetworkCredential, so SecurePassword holds the encrypted
            // text, not the original, as what the Login stores.
            var password = loginCredentialsViewModel.Password == null || loginCredentialsViewModel.Password.Length == 0
                ? null
                : new System.Net.NetworkCredential(
                        string.Empty,
                        authenticationEncryptor.Encrypt(
                            new System.Net.NetworkCredential(string.Empty, loginCredentialsViewModel.Password).Password))
                    .SecurePassword;

            return new Login
            {
                UserId = loginCredentialsViewModel.UserId,
                ClientName = clientName,
                UserName = loginName,
                Password = password,
                LastLogin = loginCredentialsViewModel.LastLogin,
                RefreshToken = refreshToken,
                RememberPassword = loginCredentialsViewModel.RememberPassword,
                RememberUserName = loginCredentialsViewModel.RememberUserName
            };
        }
    }
}
