/*
 * Turns a PreferencesModel into nested XML elements and back, the two halves mirroring each other
 * name for name. Writing goes through small static helpers: scalar writers that drop null values,
 * WriteObject for a nested settings object with its own content writer, and WriteList for a
 * wrapper of item elements. Reading hands each child's local name to a callback through
 * ReadElements, which skips any name the callback does not take, and each nested reader repeats
 * that pattern one level down, so element order in the file does not matter. The only instance
 * state is the column-width serializer, used in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using Solridex.Core;
using Solridex.InSync.Common;
using Solridex.InSync.Microphones;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.MicrophoneManagement;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// Writes and reads the preferences file, one child element per PreferencesModel property,
    /// named after it. The caller writes the Preferences start element and SerializeAsync closes
    /// it. Null values write no element, so reading leaves them null; unknown elements are skipped,
    /// and the moved PACS settings of older files are still read. Logins are stored as the
    /// encrypted text they already hold.
    /// </summary>
    public class PreferencesSerializer : IXmlSerializer<PreferencesModel>
    {
        /// <summary>
        /// Used for each column's Length in DictationLogGridSettings, awaited when writing and read
        /// through Result when reading.
        /// </summary>
        private IXmlSerializer<System.Windows.Controls.DataGridLength> dataGridLengthSerializer = new DataGridLengthXmlSerializer();

        #region Serialize

        /// <summary>
        /// Writes in a fixed order that the reader does not rely on. Value-type settings such as
        /// UploadLimit and the bool flags are always written, even at 0 or false, while strings,
        /// URIs, nullable enums, objects and lists appear only when not null.
        /// </summary>
        async Task IXmlSerializer<PreferencesModel>.SerializeAsync(PreferencesModel element, XmlWriter xmlWriter)
        {
            WriteString(xmlWriter, nameof(PreferencesModel.WorkstationIdentifier), element.WorkstationIdentifier);
            WriteInt(xmlWriter, nameof(PreferencesModel.UploadLimit), element.UploadLimit);
            // LastUploadDate is not nullable and so is always written. RoundtripKind keeps its
            // DateTimeKind: a UTC value gets a trailing Z, a local one its offset, and
            // ReadDateTime restores the same kind.
            xmlWriter.WriteElementString(nameof(PreferencesModel.LastUploadDate), XmlConvert.ToString(element.LastUploadDate, XmlDateTimeSerializationMode.RoundtripKind));
            WriteBool(xmlWriter, nameof(PreferencesModel.SuppressPromptToConfigure), element.SuppressPromptToConfigure);
            WriteBool(xmlWriter, nameof(PreferencesModel.ShowHomeWindowOnStartup), element.ShowHomeWindowOnStartup);
            // HomeWindowState is nullable, since its reader assigns ReadEnum's nullable result
            // directly, so a null state writes no element and reads back null.
            WriteEnum(xmlWriter, nameof(PreferencesModel.HomeWindowState), element.HomeWindowState);
            WriteInt(xmlWriter, nameof(PreferencesModel.DaysToRetainDictations), element.DaysToRetainDictations);
            WriteInt(xmlWriter, nameof(PreferencesModel.DaysToRetainDictationLog), element.DaysToRetainDictationLog);
            WriteBool(xmlWriter, nameof(PreferencesModel.EnableUploadValidation), element.EnableUploadValidation);
            WriteBool(xmlWriter, nameof(PreferencesModel.UseGlobalRecordingKeys), element.UseGlobalRecordingKeys);
            WriteBool(xmlWriter, nameof(PreferencesModel.RecordScreenAlwaysOnTop), element.RecordScreenAlwaysOnTop);
            WriteEnum(xmlWriter, nameof(PreferencesModel.CompactRecordingScreenDockPosition), element.CompactRecordingScreenDockPosition);
            WriteInt(xmlWriter, nameof(PreferencesModel.SecondsToRewind), element.SecondsToRewind);
            WriteInt(xmlWriter, nameof(PreferencesModel.SecondsToFastForward), element.SecondsToFastForward);
            WriteInt(xmlWriter, nameof(PreferencesModel.SecondsToRewindOnPlayback), element.SecondsToRewindOnPlayback);
            WriteInt(xmlWriter, nameof(PreferencesModel.OnHoldNotificationDays), element.OnHoldNotificationDays);
            WriteBool(xmlWriter, nameof(PreferencesModel.UseCompactRecordingWindow), element.UseCompactRecordingWindow);
            WriteBool(xmlWriter, nameof(PreferencesModel.HideAvailableUpgrades), element.HideAvailableUpgrades);
            WriteBool(xmlWriter, nameof(PreferencesModel.UseEncryption), element.UseEncryption);
            WriteBool(xmlWriter, nameof(PreferencesModel.EnableSaveDictation), element.EnableSaveDictation);
            WriteBool(xmlWriter, nameof(PreferencesModel.UseCustomUploadFileName), element.UseCustomUploadFileName);
            WriteString(xmlWriter, nameof(PreferencesModel.CustomUploadFileNameTextOptionText), element.CustomUploadFileNameTextOptionText);
            WriteBool(xmlWriter, nameof(PreferencesModel.ShowHiddenAppointments), element.ShowHiddenAppointments);
            WriteBool(xmlWriter, nameof(PreferencesModel.IsSearchDisabled), element.IsSearchDisabled);
            WriteBool(xmlWriter, nameof(PreferencesModel.AutoSearchOnNewDictation), element.AutoSearchOnNewDictation);
            WriteBool(xmlWriter, nameof(PreferencesModel.PlayAfterRewind), element.PlayAfterRewind);
            WriteBool(xmlWriter, nameof(PreferencesModel.UseClientLocationCodeOnArtifactSearch), element.UseClientLocationCodeOnArtifactSearch);
            WriteString(xmlWriter, nameof(PreferencesModel.TrackingIdentifier), element.TrackingIdentifier);
            // URIs are written with Uri.ToString and read with ReadElementContentAsUri; a null URI
            // writes no element.
            WriteUri(xmlWriter, nameof(PreferencesModel.DefaultWorkstationLocationId), element.DefaultWorkstationLocationId);
            WriteUri(xmlWriter, nameof(PreferencesModel.DefaultWorkstationClientId), element.DefaultWorkstationClientId);
            WriteUri(xmlWriter, nameof(PreferencesModel.LastUserId), element.LastUserId);
            WriteEnum(xmlWriter, nameof(PreferencesModel.LastRecordingMode), element.LastRecordingMode);
            WriteEnum(xmlWriter, nameof(PreferencesModel.CurrentScheduleSort), element.CurrentScheduleSort);

            // Each settings object gets a wrapper named after its property and is filled by its
            // own static writer; DeserializeAsync picks the matching reader by the same name, and
            // a null object writes nothing.
            WriteObject(xmlWriter, nameof(PreferencesModel.RecordingHotKeys), element.RecordingHotKeys, WriteRecordingHotKeys);
            WriteObject(xmlWriter, nameof(PreferencesModel.RecordingSounds), element.RecordingSounds, WriteRecordingSounds);
            // Both window-dimension properties share WriteWindowDimensions and
            // ReadWindowDimensions; only the wrapper name tells them apart.
            WriteObject(xmlWriter, nameof(PreferencesModel.HomeScreenDimensions), element.HomeScreenDimensions, WriteWindowDimensions);
            WriteObject(xmlWriter, nameof(PreferencesModel.CompactRecordingScreenDimensions), element.CompactRecordingScreenDimensions, WriteWindowDimensions);
            WriteObject(xmlWriter, nameof(PreferencesModel.FootPedalSettings), element.FootPedalSettings, WriteFootPedalSettings);
            WriteObject(xmlWriter, nameof(PreferencesModel.PowerMicSettings), element.PowerMicSettings, WritePowerMicSettings);
            WriteObject(xmlWriter, nameof(PreferencesModel.MicrophoneSettings), element.MicrophoneSettings, WriteMicrophoneSettings);
            WriteObject(xmlWriter, nameof(PreferencesModel.PACSSettings), element.PACSSettings, WritePACSSettings);

            // Item names must match those the reader passes to ReadList: Login, FileNamingOption
            // and IgnoredDevice are literal strings, the rest come from nameof, so renaming one of
            // those types changes the names written to the file.
            WriteList(xmlWriter, nameof(PreferencesModel.Logins), "Login", element.Logins, WriteLogin);
            // Each option is written by its enum name; on reading, an empty item becomes the
            // enum's default value through GetValueOrDefault rather than being dropped.
            WriteList(xmlWriter, nameof(PreferencesModel.CustomUploadFileNameList), "FileNamingOption", element.CustomUploadFileNameList,
                (w, i) => w.WriteString(i.ToString()));
            // Favorite locations and favorite document types share the item name and writer; only
            // the wrapper, FavoriteLocations or FavoriteDocumentTypes, keeps them apart.
            WriteList(xmlWriter, nameof(PreferencesModel.FavoriteLocations), nameof(UserFavorites), element.FavoriteLocations, WriteUserFavorites);
            WriteList(xmlWriter, nameof(PreferencesModel.FavoriteDocumentTypes), nameof(UserFavorites), element.FavoriteDocumentTypes, WriteUserFavorites);
            // Device names go straight to XmlWriter.WriteString, which escapes markup characters
            // such as < and &, and not through the WriteString helper's RemoveInvalidXmlCharacters
            // step.
            WriteList(xmlWriter, nameof(PreferencesModel.IgnoredDevices), "IgnoredDevice", element.IgnoredDevices, (w, i) => w.WriteString(i));
            WriteList(xmlWriter, nameof(PreferencesModel.DefaultDocumentTypes), nameof(UserDefaultDocumentType), element.DefaultDocumentTypes, (w, i) =>
            {
                WriteUri(w, nameof(UserDefaultDocumentType.UserId), i.UserId);
                WriteUri(w, nameof(UserDefaultDocumentType.DocumentTypeId), i.DocumentTypeId);
            });
            WriteList(xmlWriter, nameof(PreferencesModel.DefaultLocations), nameof(UserDefaultLocation), element.DefaultLocations, (w, i) =>
            {
                WriteUri(w, nameof(UserDefaultLocation.UserId), i.UserId);
                WriteUri(w, nameof(UserDefaultLocation.LocationId), i.LocationId);
            });
            // Each user entry holds a nested list: a UserId element, then an Appointments wrapper
            // of Appointment items written with Uri.ToString.
            WriteList(xmlWriter, nameof(PreferencesModel.HiddenAppointments), nameof(UserHiddenAppointments), element.HiddenAppointments, (w, i) =>
            {
                WriteUri(w, nameof(UserHiddenAppointments.UserId), i.UserId);
                // The inner parameters are w2 and j because w and i are already in scope from the
                // outer item writer.
                WriteList(w, nameof(UserHiddenAppointments.Appointments), "Appointment", i.Appointments, (w2, j) => w2.WriteString(j.ToString()));
            });
            WriteList(xmlWriter, nameof(PreferencesModel.ScheduleResources), nameof(UserScheduleResource), element.ScheduleResources, (w, i) =>
            {
                WriteUri(w, nameof(UserScheduleResource.ResourceId), i.ResourceId);
                WriteBool(w, nameof(UserScheduleResource.IsSelected), i.IsSelected);
            });
            // IsSelected is a bool, so each status type always carries its selection flag, while a
            // null DictationStatusType writes no element.
            WriteList(xmlWriter, nameof(PreferencesModel.ScheduleDictationStatusTypes), nameof(ScheduleDictationStatusType), element.ScheduleDictationStatusTypes, (w, i) =>
            {
                WriteEnum(w, nameof(ScheduleDictationStatusType.DictationStatusType), i.DictationStatusType);
                WriteBool(w, nameof(ScheduleDictationStatusType.IsSelected), i.IsSelected);
            });

            // Written inline instead of through WriteObject, whose content delegate is a
            // synchronous Action and so cannot await the column-width serializer; a null settings
            // object writes nothing.
            if (element.DictationLogGridSettings != null)
            {
                var settings = element.DictationLogGridSettings;
                xmlWriter.WriteStartElement(nameof(PreferencesModel.DictationLogGridSettings));
                WriteString(xmlWriter, nameof(DataGridSettings.SortColumnId), settings.SortColumnId);
                WriteBool(xmlWriter, nameof(DataGridSettings.IsSortDescending), settings.IsSortDescending);
                // A null column list writes no Columns element, and null columns within a list are
                // left out.
                if (settings.Columns != null)
                {
                    xmlWriter.WriteStartElement(nameof(DataGridSettings.Columns));
                    foreach (var column in settings.Columns.Where(i => i != null))
                    {
                        xmlWriter.WriteStartElement(nameof(DataGridColumnSettings));
                        WriteString(xmlWriter, nameof(DataGridColumnSettings.Id), column.Id);
                        xmlWriter.WriteStartElement(nameof(DataGridColumnSettings.Length));
                        // The column-width serializer is asynchronous, and awaiting it here is
                        // what makes SerializeAsync an async method.
                        await dataGridLengthSerializer.SerializeAsync(column.Length, xmlWriter);
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }

            // Closes the Preferences element the caller opened.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Each hot key is written by its Keys name; a combined value such as Control with R
        /// becomes comma-separated names, which Enum.Parse in ReadEnum accepts when reading.
        /// </summary>
        private static void WriteRecordingHotKeys(XmlWriter xmlWriter, RecordingHotKeys hotKeys)
        {
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.RecordHotKey), hotKeys.RecordHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.PlayHotKey), hotKeys.PlayHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.RewindHotKey), hotKeys.RewindHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.FastForwardHotKey), hotKeys.FastForwardHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.PauseHotKey), hotKeys.PauseHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.RecordingModeHotKey), hotKeys.RecordingModeHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.CompleteHotKey), hotKeys.CompleteHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.RecordingWindowHotKey), hotKeys.RecordingWindowHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.NewDictationHotKey), hotKeys.NewDictationHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.PlaceOnHoldHotKey), hotKeys.PlaceOnHoldHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.StatHotKey), hotKeys.StatHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.ToEndHotKey), hotKeys.ToEndHotKey);
            WriteEnum(xmlWriter, nameof(RecordingHotKeys.ToStartHotKey), hotKeys.ToStartHotKey);
        }

        /// <summary>
        /// Audio-cue paths are written only when set; UseAudioCues is a bool and is always written.
        /// </summary>
        private static void WriteRecordingSounds(XmlWriter xmlWriter, RecordingSounds sounds)
        {
            WriteBool(xmlWriter, nameof(RecordingSounds.UseAudioCues), sounds.UseAudioCues);
            WriteString(xmlWriter, nameof(RecordingSounds.BeginningFilePath), sounds.BeginningFilePath);
            WriteString(xmlWriter, nameof(RecordingSounds.EndFilePath), sounds.EndFilePath);
            WriteString(xmlWriter, nameof(RecordingSounds.FastForwardFilePath), sounds.FastForwardFilePath);
            WriteString(xmlWriter, nameof(RecordingSounds.RewindFilePath), sounds.RewindFilePath);
            WriteString(xmlWriter, nameof(RecordingSounds.NewDictationFilePath), sounds.NewDictationFilePath);
            WriteString(xmlWriter, nameof(RecordingSounds.CompletedFilePath), sounds.CompletedFilePath);
            WriteString(xmlWriter, nameof(RecordingSounds.StartRecordingFilePath), sounds.StartRecordingFilePath);
            WriteString(xmlWriter, nameof(RecordingSounds.StopRecordingFilePath), sounds.StopRecordingFilePath);
        }

        /// <summary>
        /// XmlConvert is culture-independent, so 1.5 is written as 1.5 even under a culture with a
        /// decimal comma; all four values are always written.
        /// </summary>
        private static void WriteWindowDimensions(XmlWriter xmlWriter, WindowDimensions dimensions)
        {
            xmlWriter.WriteElementString(nameof(WindowDimensions.Left), XmlConvert.ToString(dimensions.Left));
            xmlWriter.WriteElementString(nameof(WindowDimensions.Top), XmlConvert.ToString(dimensions.Top));
            xmlWriter.WriteElementString(nameof(WindowDimensions.Width), XmlConvert.ToString(dimensions.Width));
            xmlWriter.WriteElementString(nameof(WindowDimensions.Height), XmlConvert.ToString(dimensions.Height));
        }

        /// <summary>
        /// Foot pedal settings hold only the button-mapping list, one item per device button with
        /// its action.
        /// </summary>
        private static void WriteFootPedalSettings(XmlWriter xmlWriter, FootPedalSettings settings)
        {
            WriteList(xmlWriter, nameof(FootPedalSettings.DeviceButtonMappings), nameof(FootPedalDeviceButtonMapping), settings.DeviceButtonMappings, (w, i) =>
            {
                WriteString(w, nameof(FootPedalDeviceButtonMapping.DeviceId), i.DeviceId);
                WriteString(w, nameof(FootPedalDeviceButtonMapping.ButtonId), i.ButtonId);
                WriteEnum(w, nameof(FootPedalDeviceButtonMapping.Action), i.Action);
            });
        }

        /// <summary>
        /// Button assignments are written by MicrophoneButton name, nulls left out;
        /// AutoSearchOnScan is a bool and is always written.
        /// </summary>
        private static void WritePowerMicSettings(XmlWriter xmlWriter, PowerMicSettings settings)
        {
            WriteEnum(xmlWriter, nameof(PowerMicSettings.DictateButton), settings.DictateButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.TabBackwardButton), settings.TabBackwardButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.TabForwardButton), settings.TabForwardButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.RewindButton), settings.RewindButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.FastForwardButton), settings.FastForwardButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.PlayButton), settings.PlayButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.CustomLeftButton), settings.CustomLeftButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.CustomRightButton), settings.CustomRightButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.TranscribeButton), settings.TranscribeButton);
            WriteEnum(xmlWriter, nameof(PowerMicSettings.SelectButton), settings.SelectButton);
            WriteBool(xmlWriter, nameof(PowerMicSettings.AutoSearchOnScan), settings.AutoSearchOnScan);
        }

        /// <summary>
        /// Each microphone mapping writes its device id and four enum values; a null enum writes no
        /// element and reads back as null.
        /// </summary>
        private static void WriteMicrophoneSettings(XmlWriter xmlWriter, MicrophoneSettings settings)
        {
            WriteList(xmlWriter, nameof(MicrophoneSettings.DeviceButtonMappings), nameof(MicrophoneDeviceButtonMapping), settings.DeviceButtonMappings, (w, i) =>
            {
                WriteString(w, nameof(MicrophoneDeviceButtonMapping.DeviceId), i.DeviceId);
                WriteEnum(w, nameof(MicrophoneDeviceButtonMapping.MicrophoneType), i.MicrophoneType);
                WriteEnum(w, nameof(MicrophoneDeviceButtonMapping.Button), i.Button);
                WriteEnum(w, nameof(MicrophoneDeviceButtonMapping.ButtonFunction), i.ButtonFunction);
                WriteEnum(w, nameof(MicrophoneDeviceButtonMapping.Action), i.Action);
            });
        }

        /// <summary>
        /// The older DefaultPACSAction is written beside the newer per-channel actions, so it
        /// survives a save and reload; PACSPort is always written, 0 included.
        /// </summary>
        private static void WritePACSSettings(XmlWriter xmlWriter, PACSSettings settings)
        {
            WriteEnum(xmlWriter, nameof(PACSSettings.PACSCommunicationType), settings.PACSCommunicationType);
            WriteInt(xmlWriter, nameof(PACSSettings.PACSPort), settings.PACSPort);
            WriteString(xmlWriter, nameof(PACSSettings.PACSFolder), settings.PACSFolder);
            WriteBool(xmlWriter, nameof(PACSSettings.ClosePACSPort), settings.ClosePACSPort);
            WriteEnum(xmlWriter, nameof(PACSSettings.DefaultPACSAction), settings.DefaultPACSAction);
            WriteEnum(xmlWriter, nameof(PACSSettings.DefaultPACSPortAction), settings.DefaultPACSPortAction);
            WriteEnum(xmlWriter, nameof(PACSSettings.DefaultPACSXmlAction), settings.DefaultPACSXmlAction);
            WriteBool(xmlWriter, nameof(PACSSettings.UseUserForUndefinedPACSMessage), settings.UseUserForUndefinedPACSMessage);
            WriteList(xmlWriter, nameof(PACSSettings.FieldMappings), nameof(PACSMessageFieldMapping), settings.FieldMappings, (w, i) =>
            {
                // A mapping with a null Field or Value writes only its other element;
                // PACSDataSerializer passes over such a mapping in both directions.
                WriteEnum(w, nameof(PACSMessageFieldMapping.Field), i.Field);
                WriteString(w, nameof(PACSMessageFieldMapping.Value), i.Value);
            });
        }

        /// <summary>
        /// LastLogin is not nullable and is always written in round-trip form, like LastUploadDate;
        /// the other values follow the null rules of the scalar helpers.
        /// </summary>
        private static void WriteLogin(XmlWriter xmlWriter, Login login)
        {
            WriteUri(xmlWriter, nameof(Login.UserId), login.UserId);
            WriteString(xmlWriter, nameof(Login.UserName), login.UserName);
            // The SecureString already holds the encrypted password; it is unwrapped only to be
            // written.
            WriteString(xmlWriter, nameof(Login.Password), login.Password == null ? null : new NetworkCredential(string.Empty, login.Password).Password);
            WriteString(xmlWriter, nameof(Login.ClientName), login.ClientName);
            WriteBool(xmlWriter, nameof(Login.RememberUserName), login.RememberUserName);
            WriteBool(xmlWriter, nameof(Login.RememberPassword), login.RememberPassword);
            xmlWriter.WriteElementString(nameof(Login.LastLogin), XmlConvert.ToString(login.LastLogin, XmlDateTimeSerializationMode.RoundtripKind));
            WriteString(xmlWriter, nameof(Login.RefreshToken), login.RefreshToken);
        }

        private static void WriteUserFavorites(XmlWriter xmlWriter, UserFavorites favorites)
        {
            WriteUri(xmlWriter, nameof(UserFavorites.UserId), favorites.UserId);
            WriteList(xmlWriter, nameof(UserFavorites.Favorites), nameof(UserFavorite), favorites.Favorites, (w, i) =>
            {
                WriteUri(w, nameof(UserFavorite.FavoriteId), i.FavoriteId);
                // IsFavorite is nullable; leaving its element out when null lets ReadUserFavorites
                // keep it unset.
                if (i.IsFavorite != null)
                {
                    WriteBool(w, nameof(UserFavorite.IsFavorite), i.IsFavorite.Value);
                }
            });
        }

        /// <summary>
        /// Null writes no element, while an empty string writes an empty element that
        /// ReadElementContentAsString reads back as an empty string, so the two stay distinct.
        /// </summary>
        private static void WriteString(XmlWriter xmlWriter, string name, string value)
        {
            if (value != null)
            {
                xmlWriter.WriteElementString(name, value.RemoveInvalidXmlCharacters());
            }
        }

        private static void WriteUri(XmlWriter xmlWriter, string name, Uri value)
        {
            if (value != null)
            {
                xmlWriter.WriteElementString(name, value.ToString());
            }
        }

        /// <summary>
        /// XmlConvert writes the lowercase true or false of XML Schema, whatever the current
        /// culture.
        /// </summary>
        private static void WriteBool(XmlWriter xmlWriter, string name, bool value)
        {
            xmlWriter.WriteElementString(name, XmlConvert.ToString(value));
        }

        /// <summary>
        /// The integer is written in invariant form with no group separators, which ReadInt reads
        /// back.
        /// </summary>
        private static void WriteInt(XmlWriter xmlWriter, string name, int value)
        {
            xmlWriter.WriteElementString(name, XmlConvert.ToString(value));
        }

        /// <summary>
        /// Enums are written by name, so reordering members does not change a saved file.
        /// </summary>
        private static void WriteEnum<T>(XmlWriter xmlWriter, string name, T? value) where T : struct
        {
            if (value != null)
            {
                // A value with no matching member, such as a number cast into the enum, is written
                // as its digits, which ReadEnum also accepts.
                xmlWriter.WriteElementString(name, value.Value.ToString());
            }
        }

        /// <summary>
        /// The wrapper is written only for a non-null object, so a content writer never receives
        /// null.
        /// </summary>
        private static void WriteObject<T>(XmlWriter xmlWriter, string name, T value, Action<XmlWriter, T> writeContent) where T : class
        {
            if (value != null)
            {
                xmlWriter.WriteStartElement(name);
                writeContent(xmlWriter, value);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// A null list writes nothing; null items are left out.
        /// </summary>
        private static void WriteList<T>(XmlWriter xmlWriter, string name, string itemName, IEnumerable<T> items, Action<XmlWriter, T> writeItem)
        {
            // An empty list still writes its wrapper element while a null one writes nothing, so
            // the file keeps the two apart.
            if (items != null)
            {
                xmlWriter.WriteStartElement(name);
                // Null items are filtered out first, so each item writer may assume its item is
                // not null.
                xmlWriter.WriteList(items.Where(i => i != null), itemName, null, writeItem);
                xmlWriter.WriteEndElement();
            }
        }

        #endregion Serialize

        #region Deserialize

        /// <summary>
        /// Expects the reader on the Preferences element, or before it, and leaves it past the
        /// element's end.
        /// </summary>
        async Task<PreferencesModel> IXmlSerializer<PreferencesModel>.DeserializeAsync(XmlReader xmlReader)
        {
            // gridSettings lives outside the callback so the DictationLogGridSettings case can
            // fill it through its nested reads before storing it on the model.
            var model = new PreferencesModel();
            DataGridSettings gridSettings = null;

            // Passes over the XML declaration, whitespace and comments so ReadElements finds the
            // Preferences start element; if there is none, ReadElements throws
            // InvalidOperationException.
            xmlReader.MoveToContent();
            // Each top-level element is dispatched by local name. An element that appears twice
            // overwrites the value read first, and a property missing from the file keeps the
            // value a new PreferencesModel starts with.
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    // ReadElementContentAsString consumes the whole element, as ReadElements
                    // requires of any element the callback accepts.
                    case nameof(PreferencesModel.WorkstationIdentifier): model.WorkstationIdentifier = xmlReader.ReadElementContentAsString(); return true;
                    // An empty UploadLimit element reads as 0 instead of throwing.
                    case nameof(PreferencesModel.UploadLimit): model.UploadLimit = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.LastUploadDate): model.LastUploadDate = ReadDateTime(xmlReader); return true;
                    case nameof(PreferencesModel.SuppressPromptToConfigure): model.SuppressPromptToConfigure = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.ShowHomeWindowOnStartup): model.ShowHomeWindowOnStartup = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.HomeWindowState): model.HomeWindowState = ReadEnum<WindowState>(xmlReader); return true;
                    case nameof(PreferencesModel.DaysToRetainDictations): model.DaysToRetainDictations = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.DaysToRetainDictationLog): model.DaysToRetainDictationLog = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.EnableUploadValidation): model.EnableUploadValidation = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.UseGlobalRecordingKeys): model.UseGlobalRecordingKeys = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.RecordScreenAlwaysOnTop): model.RecordScreenAlwaysOnTop = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.CompactRecordingScreenDockPosition): model.CompactRecordingScreenDockPosition = ReadEnum<ScreenDockPosition>(xmlReader); return true;
                    case nameof(PreferencesModel.SecondsToRewind): model.SecondsToRewind = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.SecondsToFastForward): model.SecondsToFastForward = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.SecondsToRewindOnPlayback): model.SecondsToRewindOnPlayback = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.OnHoldNotificationDays): model.OnHoldNotificationDays = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.UseCompactRecordingWindow): model.UseCompactRecordingWindow = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.HideAvailableUpgrades): model.HideAvailableUpgrades = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.UseEncryption): model.UseEncryption = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.EnableSaveDictation): model.EnableSaveDictation = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.UseCustomUploadFileName): model.UseCustomUploadFileName = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.CustomUploadFileNameTextOptionText): model.CustomUploadFileNameTextOptionText = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(PreferencesModel.ShowHiddenAppointments): model.ShowHiddenAppointments = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.IsSearchDisabled): model.IsSearchDisabled = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.AutoSearchOnNewDictation): model.AutoSearchOnNewDictation = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.PlayAfterRewind): model.PlayAfterRewind = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.UseClientLocationCodeOnArtifactSearch): model.UseClientLocationCodeOnArtifactSearch = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.TrackingIdentifier): model.TrackingIdentifier = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(PreferencesModel.DefaultWorkstationLocationId): model.DefaultWorkstationLocationId = xmlReader.ReadElementContentAsUri(); return true;
                    case nameof(PreferencesModel.DefaultWorkstationClientId): model.DefaultWorkstationClientId = xmlReader.ReadElementContentAsUri(); return true;
                    case nameof(PreferencesModel.LastUserId): model.LastUserId = xmlReader.ReadElementContentAsUri(); return true;
                    case nameof(PreferencesModel.LastRecordingMode): model.LastRecordingMode = ReadEnum<RecordingMode>(xmlReader); return true;
                    case nameof(PreferencesModel.CurrentScheduleSort): model.CurrentScheduleSort = ReadEnum<ScheduleSort>(xmlReader); return true;
                    // Each nested reader starts on its wrapper's start element and, through
                    // ReadElements, leaves the reader after the wrapper's end tag, ready for the
                    // next sibling.
                    case nameof(PreferencesModel.RecordingHotKeys): model.RecordingHotKeys = ReadRecordingHotKeys(xmlReader); return true;
                    case nameof(PreferencesModel.RecordingSounds): model.RecordingSounds = ReadRecordingSounds(xmlReader); return true;
                    case nameof(PreferencesModel.HomeScreenDimensions): model.HomeScreenDimensions = ReadWindowDimensions(xmlReader); return true;
                    case nameof(PreferencesModel.CompactRecordingScreenDimensions): model.CompactRecordingScreenDimensions = ReadWindowDimensions(xmlReader); return true;
                    case nameof(PreferencesModel.FootPedalSettings): model.FootPedalSettings = ReadFootPedalSettings(xmlReader); return true;
                    case nameof(PreferencesModel.PowerMicSettings): model.PowerMicSettings = ReadPowerMicSettings(xmlReader); return true;
                    case nameof(PreferencesModel.MicrophoneSettings): model.MicrophoneSettings = ReadMicrophoneSettings(xmlReader); return true;
                    case nameof(PreferencesModel.PACSSettings): model.PACSSettings = ReadPACSSettings(xmlReader); return true;
                    case nameof(PreferencesModel.Logins): model.Logins = ReadList(xmlReader, "Login", ReadLogin); return true;
                    case nameof(PreferencesModel.CustomUploadFileNameList):
                        // The list holds non-nullable options, so an empty FileNamingOption item
                        // becomes the enum's default value instead of null.
                        model.CustomUploadFileNameList = ReadList(xmlReader, "FileNamingOption", r => ReadEnum<FileNamingOptions>(r).GetValueOrDefault());
                        return true;
                    case nameof(PreferencesModel.FavoriteLocations): model.FavoriteLocations = ReadList(xmlReader, nameof(UserFavorites), ReadUserFavorites); return true;
                    case nameof(PreferencesModel.FavoriteDocumentTypes): model.FavoriteDocumentTypes = ReadList(xmlReader, nameof(UserFavorites), ReadUserFavorites); return true;
                    case nameof(PreferencesModel.IgnoredDevices): model.IgnoredDevices = ReadList(xmlReader, "IgnoredDevice", r => r.ReadElementContentAsString()); return true;
                    case nameof(PreferencesModel.DefaultDocumentTypes):
                        // Every per-user item is read into a fresh object through a nested
                        // ReadElements, so its children may come in any order and unknown ones are
                        // skipped.
                        model.DefaultDocumentTypes = ReadList(xmlReader, nameof(UserDefaultDocumentType), r =>
                        {
                            var item = new UserDefaultDocumentType();
                            ReadElements(r, n =>
                            {
                                switch (n)
                                {
                                    case nameof(UserDefaultDocumentType.UserId): item.UserId = r.ReadElementContentAsUri(); return true;
                                    case nameof(UserDefaultDocumentType.DocumentTypeId): item.DocumentTypeId = r.ReadElementContentAsUri(); return true;
                                    default: return false;
                                }
                            });
                            return item;
                        });
                        return true;
                    case nameof(PreferencesModel.DefaultLocations):
                        model.DefaultLocations = ReadList(xmlReader, nameof(UserDefaultLocation), r =>
                        {
                            var item = new UserDefaultLocation();
                            ReadElements(r, n =>
                            {
                                switch (n)
                                {
                                    case nameof(UserDefaultLocation.UserId): item.UserId = r.ReadElementContentAsUri(); return true;
                                    case nameof(UserDefaultLocation.LocationId): item.LocationId = r.ReadElementContentAsUri(); return true;
                                    default: return false;
                                }
                            });
                            return item;
                        });
                        return true;
                    case nameof(PreferencesModel.HiddenAppointments):
                        model.HiddenAppointments = ReadList(xmlReader, nameof(UserHiddenAppointments), r =>
                        {
                            // Appointments starts as an empty set, so a user entry without an
                            // Appointments element has no hidden appointments rather than a null
                            // set.
                            var item = new UserHiddenAppointments { Appointments = new HashSet<Uri>() };
                            ReadElements(r, n =>
                            {
                                switch (n)
                                {
                                    case nameof(UserHiddenAppointments.UserId): item.UserId = r.ReadElementContentAsUri(); return true;
                                    case nameof(UserHiddenAppointments.Appointments):
                                        // Null URIs are dropped and duplicates collapse in the
                                        // HashSet, so three Appointment items naming the same URI
                                        // give a set of one.
                                        item.Appointments = new HashSet<Uri>(ReadList(r, "Appointment", r2 => r2.ReadElementContentAsUri()).Where(i => i != null));
                                        return true;
                                    default: return false;
                                }
                            });
                            return item;
                        });
                        return true;
                    case nameof(PreferencesModel.ScheduleResources):
                        model.ScheduleResources = ReadList(xmlReader, nameof(UserScheduleResource), r =>
                        {
                            var item = new UserScheduleResource();
                            ReadElements(r, n =>
                            {
                                switch (n)
                                {
                                    case nameof(UserScheduleResource.ResourceId): item.ResourceId = r.ReadElementContentAsUri(); return true;
                                    case nameof(UserScheduleResource.IsSelected): item.IsSelected = ReadBool(r); return true;
                                    default: return false;
                                }
                            });
                            return item;
                        });
                        return true;
                    case nameof(PreferencesModel.ScheduleDictationStatusTypes):
                        model.ScheduleDictationStatusTypes = ReadList(xmlReader, nameof(ScheduleDictationStatusType), r =>
                        {
                            var item = new ScheduleDictationStatusType();
                            ReadElements(r, n =>
                            {
                                switch (n)
                                {
                                    case nameof(ScheduleDictationStatusType.DictationStatusType): item.DictationStatusType = ReadEnum<DictationStatusTypes>(r); return true;
                                    case nameof(ScheduleDictationStatusType.IsSelected): item.IsSelected = ReadBool(r); return true;
                                    default: return false;
                                }
                            });
                            return item;
                        });
                        return true;
                    case nameof(PreferencesModel.DictationLogGridSettings):
                        // The settings object exists as soon as the element does, so an empty
                        // DictationLogGridSettings element still gives non-null settings with
                        // default values.
                        gridSettings = new DataGridSettings();
                        ReadElements(xmlReader, n =>
                        {
                            switch (n)
                            {
                                case nameof(DataGridSettings.SortColumnId): gridSettings.SortColumnId = xmlReader.ReadElementContentAsString(); return true;
                                case nameof(DataGridSettings.IsSortDescending): gridSettings.IsSortDescending = ReadBool(xmlReader); return true;
                                case nameof(DataGridSettings.Columns):
                                    // Columns follow the same nested pattern as other lists; a
                                    // Length child is handed to the column-width serializer with
                                    // the reader positioned on it.
                                    gridSettings.Columns = ReadList(xmlReader, nameof(DataGridColumnSettings), r =>
                                    {
                                        var column = new DataGridColumnSettings();
                                        ReadElements(r, c =>
                                        {
                                            switch (c)
                                            {
                                                case nameof(DataGridColumnSettings.Id): column.Id = r.ReadElementContentAsString(); return true;
                                                // DataGridLengthXmlSerializer reads synchronously and
                                                // returns a completed task.
                                                case nameof(DataGridColumnSettings.Length): column.Length = dataGridLengthSerializer.DeserializeAsync(r).Result; return true;
                                                default: return false;
                                            }
                                        });
                                        return column;
                                    });
                                    return true;
                                default: return false;
                            }
                        });
                        model.DictationLogGridSettings = gridSettings;
                        return true;
#pragma warning disable CS0618 // The moved PACS settings are read from files written before PACSSettings.
                    // Files written before PACSSettings existed carry these values directly under
                    // Preferences; they are assigned to the model's obsolete properties, and a
                    // file holding both forms has both read.
                    case nameof(PreferencesModel.PACSFolder): model.PACSFolder = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(PreferencesModel.ClosePACSPort): model.ClosePACSPort = ReadBool(xmlReader); return true;
                    case nameof(PreferencesModel.PACSCommunicationType): model.PACSCommunicationType = ReadEnum<PACSCommunicationTypes>(xmlReader); return true;
                    case nameof(PreferencesModel.DefaultPACSAction): model.DefaultPACSAction = ReadEnum<PACSActionTypes>(xmlReader); return true;
                    case nameof(PreferencesModel.PACSPort): model.PACSPort = ReadInt(xmlReader); return true;
                    case nameof(PreferencesModel.UseUserForUndefinedPACSMessage): model.UseUserForUndefinedPACSMessage = ReadBool(xmlReader); return true;
#pragma warning restore CS0618
                    // Returning false makes ReadElements skip the unknown element with its whole
                    // subtree, so the rest of the file is still read.
                    default:
                        return false;
                }
            });

            // Every read above is synchronous, so the returned task is already complete when the
            // method returns.
            return await Task.FromResult(model);
        }

        /// <summary>
        /// A hot key written empty is set to null; one missing from the file keeps whatever a new
        /// RecordingHotKeys starts with.
        /// </summary>
        private static RecordingHotKeys ReadRecordingHotKeys(XmlReader xmlReader)
        {
            var hotKeys = new RecordingHotKeys();
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    case nameof(RecordingHotKeys.RecordHotKey): hotKeys.RecordHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.PlayHotKey): hotKeys.PlayHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.RewindHotKey): hotKeys.RewindHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.FastForwardHotKey): hotKeys.FastForwardHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.PauseHotKey): hotKeys.PauseHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.RecordingModeHotKey): hotKeys.RecordingModeHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.CompleteHotKey): hotKeys.CompleteHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.RecordingWindowHotKey): hotKeys.RecordingWindowHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.NewDictationHotKey): hotKeys.NewDictationHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.PlaceOnHoldHotKey): hotKeys.PlaceOnHoldHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.StatHotKey): hotKeys.StatHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.ToEndHotKey): hotKeys.ToEndHotKey = ReadEnum<Keys>(xmlReader); return true;
                    case nameof(RecordingHotKeys.ToStartHotKey): hotKeys.ToStartHotKey = ReadEnum<Keys>(xmlReader); return true;
                    default: return false;
                }
            });
            return hotKeys;
        }

        private static RecordingSounds ReadRecordingSounds(XmlReader xmlReader)
        {
            var sounds = new RecordingSounds();
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    case nameof(RecordingSounds.UseAudioCues): sounds.UseAudioCues = ReadBool(xmlReader); return true;
                    // An empty path element gives an empty string, not null, which a later save
                    // writes back as an empty element.
                    case nameof(RecordingSounds.BeginningFilePath): sounds.BeginningFilePath = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(RecordingSounds.EndFilePath): sounds.EndFilePath = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(RecordingSounds.FastForwardFilePath): sounds.FastForwardFilePath = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(RecordingSounds.RewindFilePath): sounds.RewindFilePath = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(RecordingSounds.NewDictationFilePath): sounds.NewDictationFilePath = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(RecordingSounds.CompletedFilePath): sounds.CompletedFilePath = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(RecordingSounds.StartRecordingFilePath): sounds.StartRecordingFilePath = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(RecordingSounds.StopRecordingFilePath): sounds.StopRecordingFilePath = xmlReader.ReadElementContentAsString(); return true;
                    default: return false;
                }
            });
            return sounds;
        }

        /// <summary>
        /// Unlike ReadInt and ReadBool, ReadDouble has no default for empty text, so an empty Left,
        /// Top, Width or Height element throws FormatException and ends the whole preferences read.
        /// </summary>
        private static WindowDimensions ReadWindowDimensions(XmlReader xmlReader)
        {
            var dimensions = new WindowDimensions();
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    case nameof(WindowDimensions.Left): dimensions.Left = ReadDouble(xmlReader); return true;
                    case nameof(WindowDimensions.Top): dimensions.Top = ReadDouble(xmlReader); return true;
                    case nameof(WindowDimensions.Width): dimensions.Width = ReadDouble(xmlReader); return true;
                    case nameof(WindowDimensions.Height): dimensions.Height = ReadDouble(xmlReader); return true;
                    default: return false;
                }
            });
            return dimensions;
        }

        private static FootPedalSettings ReadFootPedalSettings(XmlReader xmlReader)
        {
            var settings = new FootPedalSettings();
            ReadElements(xmlReader, name =>
            {
                // Any child other than DeviceButtonMappings is skipped by ReadElements.
                if (name != nameof(FootPedalSettings.DeviceButtonMappings))
                {
                    return false;
                }
                settings.DeviceButtonMappings = ReadList(xmlReader, nameof(FootPedalDeviceButtonMapping), r =>
                {
                    var mapping = new FootPedalDeviceButtonMapping();
                    ReadElements(r, n =>
                    {
                        switch (n)
                        {
                            case nameof(FootPedalDeviceButtonMapping.DeviceId): mapping.DeviceId = r.ReadElementContentAsString(); return true;
                            case nameof(FootPedalDeviceButtonMapping.ButtonId): mapping.ButtonId = r.ReadElementContentAsString(); return true;
                            case nameof(FootPedalDeviceButtonMapping.Action): mapping.Action = ReadEnum<FootPedalAction>(r); return true;
                            default: return false;
                        }
                    });
                    return mapping;
                });
                return true;
            });
            return settings;
        }

        private static PowerMicSettings ReadPowerMicSettings(XmlReader xmlReader)
        {
            var settings = new PowerMicSettings();
            // Each button is parsed by MicrophoneButton name; an empty element sets that button to
            // null.
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    case nameof(PowerMicSettings.DictateButton): settings.DictateButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.TabBackwardButton): settings.TabBackwardButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.TabForwardButton): settings.TabForwardButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.RewindButton): settings.RewindButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.FastForwardButton): settings.FastForwardButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.PlayButton): settings.PlayButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.CustomLeftButton): settings.CustomLeftButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.CustomRightButton): settings.CustomRightButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.TranscribeButton): settings.TranscribeButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.SelectButton): settings.SelectButton = ReadEnum<MicrophoneButton>(xmlReader); return true;
                    case nameof(PowerMicSettings.AutoSearchOnScan): settings.AutoSearchOnScan = ReadBool(xmlReader); return true;
                    default: return false;
                }
            });
            return settings;
        }

        private static MicrophoneSettings ReadMicrophoneSettings(XmlReader xmlReader)
        {
            var settings = new MicrophoneSettings();
            ReadElements(xmlReader, name =>
            {
                if (name != nameof(MicrophoneSettings.DeviceButtonMappings))
                {
                    return false;
                }
                settings.DeviceButtonMappings = ReadList(xmlReader, nameof(MicrophoneDeviceButtonMapping), r =>
                {
                    var mapping = new MicrophoneDeviceButtonMapping();
                    ReadElements(r, n =>
                    {
                        switch (n)
                        {
                            case nameof(MicrophoneDeviceButtonMapping.DeviceId): mapping.DeviceId = r.ReadElementContentAsString(); return true;
                            case nameof(MicrophoneDeviceButtonMapping.MicrophoneType): mapping.MicrophoneType = ReadEnum<MicrophoneType>(r); return true;
                            case nameof(MicrophoneDeviceButtonMapping.Button): mapping.Button = ReadEnum<MicrophoneDeviceButton>(r); return true;
                            case nameof(MicrophoneDeviceButtonMapping.ButtonFunction): mapping.ButtonFunction = ReadEnum<MicrophoneDeviceButtonFunction>(r); return true;
                            case nameof(MicrophoneDeviceButtonMapping.Action): mapping.Action = ReadEnum<MicrophoneButton>(r); return true;
                            default: return false;
                        }
                    });
                    return mapping;
                });
                return true;
            });
            return settings;
        }

        /// <summary>
        /// Mirrors WritePACSSettings name for name, so every PACS value written there is read back
        /// here, the older DefaultPACSAction included.
        /// </summary>
        private static PACSSettings ReadPACSSettings(XmlReader xmlReader)
        {
            var settings = new PACSSettings();
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    case nameof(PACSSettings.PACSCommunicationType): settings.PACSCommunicationType = ReadEnum<PACSCommunicationTypes>(xmlReader); return true;
                    case nameof(PACSSettings.PACSPort): settings.PACSPort = ReadInt(xmlReader); return true;
                    case nameof(PACSSettings.PACSFolder): settings.PACSFolder = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(PACSSettings.ClosePACSPort): settings.ClosePACSPort = ReadBool(xmlReader); return true;
                    case nameof(PACSSettings.DefaultPACSAction): settings.DefaultPACSAction = ReadEnum<PACSActionTypes>(xmlReader); return true;
                    case nameof(PACSSettings.DefaultPACSPortAction): settings.DefaultPACSPortAction = ReadEnum<PACSActionTypes>(xmlReader); return true;
                    case nameof(PACSSettings.DefaultPACSXmlAction): settings.DefaultPACSXmlAction = ReadEnum<PACSActionTypes>(xmlReader); return true;
                    case nameof(PACSSettings.UseUserForUndefinedPACSMessage): settings.UseUserForUndefinedPACSMessage = ReadBool(xmlReader); return true;
                    case nameof(PACSSettings.FieldMappings):
                        settings.FieldMappings = ReadList(xmlReader, nameof(PACSMessageFieldMapping), r =>
                        {
                            var mapping = new PACSMessageFieldMapping();
                            ReadElements(r, n =>
                            {
                                switch (n)
                                {
                                    // An empty or missing Field leaves the mapping's Field null,
                                    // and PACSDataSerializer then ignores that mapping in both
                                    // directions.
                                    case nameof(PACSMessageFieldMapping.Field): mapping.Field = ReadEnum<PACSMessageField>(r); return true;
                                    case nameof(PACSMessageFieldMapping.Value): mapping.Value = r.ReadElementContentAsString(); return true;
                                    default: return false;
                                }
                            });
                            return mapping;
                        });
                        return true;
                    default: return false;
                }
            });
            return settings;
        }

        private static Login ReadLogin(XmlReader xmlReader)
        {
            var login = new Login();
            // Each Login element becomes a new Login; values missing from it keep what a new Login
            // starts with.
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    case nameof(Login.UserId): login.UserId = xmlReader.ReadElementContentAsUri(); return true;
                    case nameof(Login.UserName): login.UserName = xmlReader.ReadElementContentAsString(); return true;
                    // The stored text is wrapped in a SecureString through NetworkCredential, the
                    // reverse of WriteLogin's unwrapping; an empty element gives an empty
                    // password, not null.
                    case nameof(Login.Password): login.Password = new NetworkCredential(string.Empty, xmlReader.ReadElementContentAsString()).SecurePassword; return true;
                    case nameof(Login.ClientName): login.ClientName = xmlReader.ReadElementContentAsString(); return true;
                    case nameof(Login.RememberUserName): login.RememberUserName = ReadBool(xmlReader); return true;
                    case nameof(Login.RememberPassword): login.RememberPassword = ReadBool(xmlReader); return true;
                    // Read in round-trip mode, so the DateTimeKind written by WriteLogin comes
                    // back too.
                    case nameof(Login.LastLogin): login.LastLogin = ReadDateTime(xmlReader); return true;
                    case nameof(Login.RefreshToken): login.RefreshToken = xmlReader.ReadElementContentAsString(); return true;
                    default: return false;
                }
            });
            return login;
        }

        private static UserFavorites ReadUserFavorites(XmlReader xmlReader)
        {
            // Favorites starts as an empty list, so an entry without a Favorites element never has
            // a null list.
            var favorites = new UserFavorites { Favorites = new List<UserFavorite>() };
            ReadElements(xmlReader, name =>
            {
                switch (name)
                {
                    case nameof(UserFavorites.UserId): favorites.UserId = xmlReader.ReadElementContentAsUri(); return true;
                    case nameof(UserFavorites.Favorites):
                        // A Favorites element replaces the empty starting list with the list read
                        // from it.
                        favorites.Favorites = ReadList(xmlReader, nameof(UserFavorite), r =>
                        {
                            var favorite = new UserFavorite();
                            ReadElements(r, n =>
                            {
                                switch (n)
                                {
                                    case nameof(UserFavorite.FavoriteId): favorite.FavoriteId = r.ReadElementContentAsUri(); return true;
                                    // IsFavorite stays nullable here and, unlike ReadBool, is not
                                    // turned into false.
                                    case nameof(UserFavorite.IsFavorite): favorite.IsFavorite = r.ReadElementContentAsNullableBoolean(); return true;
                                    default: return false;
                                }
                            });
                            return favorite;
                        });
                        return true;
                    default: return false;
                }
            });
            return favorites;
        }

        /// <summary>
        /// Reads the children of the element the reader is on and leaves the reader past its end.
        /// readElement gets each child's local name and returns false for one it does not read,
        /// which is then skipped; one it reads it must consume whole.
        /// </summary>
        private static void ReadElements(XmlReader xmlReader, Func<string, bool> readElement)
        {
            // The reader must stand on a start element; otherwise an InvalidOperationException
            // without a message is thrown.
            if (!xmlReader.IsStartElement())
            {
                throw new InvalidOperationException();
            }

            // IsEmptyElement must be taken before Read moves on. An empty element such as
            // RecordingSounds written as a self-closing tag has no end tag, so the method returns
            // straight after Read and never reaches ReadEndElement.
            bool isEmpty = xmlReader.IsEmptyElement;
            xmlReader.Read();
            if (isEmpty)
            {
                return;
            }

            // MoveToContent passes over whitespace, comments and processing instructions; the loop
            // ends at the parent's end tag, and stray text between children is not an element and
            // is skipped.
            while (xmlReader.MoveToContent() != XmlNodeType.EndElement)
            {
                // For a PACSSettings element holding PACSPort with 5 and an Extra element holding
                // A, the callback reads PACSPort, returns false for Extra, and Skip passes over
                // Extra together with A.
                if (xmlReader.NodeType != XmlNodeType.Element || !readElement(xmlReader.LocalName))
                {
                    xmlReader.Skip();
                }
            }
            // Consumes the parent's end tag, leaving the reader on the next sibling so the
            // caller's own ReadElements loop goes on from there.
            xmlReader.ReadEndElement();
        }

        private static List<T> ReadList<T>(XmlReader xmlReader, string itemName, Func<XmlReader, T> readItem)
        {
            // Used for every list in the file; the item name must equal the one SerializeAsync
            // gives WriteList for the same property, and the namespace argument is always null.
            return xmlReader.ReadElementContentAsList(itemName, null, readItem);
        }

        /// <summary>
        /// An empty element reads as false or 0, like a missing one.
        /// </summary>
        private static bool ReadBool(XmlReader xmlReader)
        {
            return xmlReader.ReadElementContentAsNullableBoolean().GetValueOrDefault();
        }

        private static int ReadInt(XmlReader xmlReader)
        {
            return xmlReader.ReadElementContentAsNullableInt32().GetValueOrDefault();
        }

        private static double ReadDouble(XmlReader xmlReader)
        {
            return XmlConvert.ToDouble(xmlReader.ReadElementContentAsString());
        }

        private static DateTime ReadDateTime(XmlReader xmlReader)
        {
            // RoundtripKind restores the kind: text ending in Z gives a UTC value, text with an
            // offset is converted to local time, and text with neither stays Unspecified.
            return XmlConvert.ToDateTime(xmlReader.ReadElementContentAsString(), XmlDateTimeSerializationMode.RoundtripKind);
        }

        /// <summary>
        /// Reads an enum by name; a number is accepted too. Empty text reads as null.
        /// </summary>
        private static T? ReadEnum<T>(XmlReader xmlReader) where T : struct
        {
            var value = xmlReader.ReadElementContentAsString();
            // An empty element clears a nullable enum instead of throwing.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // This Enum.Parse overload is case-sensitive and throws ArgumentException for an
            // unknown name, so f1 for Keys.F1, or a member renamed after the file was saved, ends
            // the whole read.
            return (T)Enum.Parse(typeof(T), value);
        }

        #endregion Deserialize
    }
}
