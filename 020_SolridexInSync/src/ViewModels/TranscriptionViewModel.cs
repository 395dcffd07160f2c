/*
 * Holds the data for one transcription as bindable properties: many Uri links, a nullable numeric
 * id, related view models, two nullable dates, a comment and three observable collections. Every
 * setter stores the value and raises PropertyChanged with the property's name only when the new
 * value differs from the stored one, so assigning the same value again sends no notification. All
 * notifications pass through the one private OnPropertyChanged helper, and the class does no
 * loading or validation of its own.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  public class TranscriptionViewModel : INotifyPropertyChanged
  {
    private Uri _TranscriptionUri;
    /// <summary>
    /// Uri overloads != to compare addresses by value, so setting a new Uri instance with the same
    /// address keeps the old instance and raises nothing, while setting null over a non-null Uri
    /// does raise.
    /// </summary>
    public Uri TranscriptionUri { get { return _TranscriptionUri; } set { if (_TranscriptionUri != value) { _TranscriptionUri = value; OnPropertyChanged("TranscriptionUri"); } } }

    private Uri _HtmlDocumentFormatUri;
    public Uri HtmlDocumentFormatUri { get { return _HtmlDocumentFormatUri; } set { if (_HtmlDocumentFormatUri != value) { _HtmlDocumentFormatUri = value; OnPropertyChanged("HtmlDocumentFormatUri"); } } }

    private Uri _HtmlContentFormatUri;
    public Uri HtmlContentFormatUri { get { return _HtmlContentFormatUri; } set { if (_HtmlContentFormatUri != value) { _HtmlContentFormatUri = value; OnPropertyChanged("HtmlContentFormatUri"); } } }

    private Uri _PdfDocumentFormatUri;
    public Uri PdfDocumentFormatUri { get { return _PdfDocumentFormatUri; } set { if (_PdfDocumentFormatUri != value) { _PdfDocumentFormatUri = value; OnPropertyChanged("PdfDocumentFormatUri"); } } }

    private Uri _TiffDocumentFormatUri;
    public Uri TiffDocumentFormatUri { get { return _TiffDocumentFormatUri; } set { if (_TiffDocumentFormatUri != value) { _TiffDocumentFormatUri = value; OnPropertyChanged("TiffDocumentFormatUri"); } } }

    private Uri _XpsDocumentFormatUri;
    public Uri XpsDocumentFormatUri { get { return _XpsDocumentFormatUri; } set { if (_XpsDocumentFormatUri != value) { _XpsDocumentFormatUri = value; OnPropertyChanged("XpsDocumentFormatUri"); } } }

    private Uri _PdfDocumentFileUri;
    public Uri PdfDocumentFileUri { get { return _PdfDocumentFileUri; } set { if (_PdfDocumentFileUri != value) { _PdfDocumentFileUri = value; OnPropertyChanged("PdfDocumentFileUri"); } } }

    private Uri _HtmlDocumentFileUri;
    public Uri HtmlDocumentFileUri { get { return _HtmlDocumentFileUri; } set { if (_HtmlDocumentFileUri != value) { _HtmlDocumentFileUri = value; OnPropertyChanged("HtmlDocumentFileUri"); } } }

    private Uri _TiffDocumentFileUri;
    public Uri TiffDocumentFileUri { get { return _TiffDocumentFileUri; } set { if (_TiffDocumentFileUri != value) { _TiffDocumentFileUri = value; OnPropertyChanged("TiffDocumentFileUri"); } } }

    private Uri _XpsDocumentFileUri;
    public Uri XpsDocumentFileUri { get { return _XpsDocumentFileUri; } set { if (_XpsDocumentFileUri != value) { _XpsDocumentFileUri = value; OnPropertyChanged("XpsDocumentFileUri"); } } }

    private Uri _SignaturesUri;
    public Uri SignaturesUri { get { return _SignaturesUri; } set { if (_SignaturesUri != value) { _SignaturesUri = value; OnPropertyChanged("SignaturesUri"); } } }

    private Uri _AssociatesUri;
    public Uri AssociatesUri { get { return _AssociatesUri; } set { if (_AssociatesUri != value) { _AssociatesUri = value; OnPropertyChanged("AssociatesUri"); } } }

    private Uri _CommentUri;
    public Uri CommentUri { get { return _CommentUri; } set { if (_CommentUri != value) { _CommentUri = value; OnPropertyChanged("CommentUri"); } } }

    private Uri _TagsUri;
    public Uri TagsUri { get { return _TagsUri; } set { if (_TagsUri != value) { _TagsUri = value; OnPropertyChanged("TagsUri"); } } }

    private int? _TID;
    /// <summary>
    /// The lifted comparison on int? treats null as equal to null and unequal to any number, so
    /// going from null to 0 raises a notification but null to null does not.
    /// </summary>
    public int? TID { get { return _TID; } set { if (_TID != value) { _TID = value; OnPropertyChanged("TID"); } } }

    private PatientViewModel _Patient;
    public PatientViewModel Patient { get { return _Patient; } set { if (_Patient != value) { _Patient = value; OnPropertyChanged("Patient"); } } }

    private UserViewModel _User;
    public UserViewModel User { get { return _User; } set { if (_User != value) { _User = value; OnPropertyChanged("User"); } } }

    private DocumentTypeViewModel _DocumentType;
    public DocumentTypeViewModel DocumentType { get { return _DocumentType; } set { if (_DocumentType != value) { _DocumentType = value; OnPropertyChanged("DocumentType"); } } }

    private LocationViewModel _Location;
    public LocationViewModel Location { get { return _Location; } set { if (_Location != value) { _Location = value; OnPropertyChanged("Location"); } } }

    private SolridexUserFieldsViewModel _UserFields;
    public SolridexUserFieldsViewModel UserFields { get { return _UserFields; } set { if (_UserFields != value) { _UserFields = value; OnPropertyChanged("UserFields"); } } }

    private DateTimeOffset? _DateDictated;
    /// <summary>
    /// DateTimeOffset equality compares instants in UTC, so replacing 10:00 +02:00 with 08:00
    /// +00:00 counts as no change: the stored offset stays +02:00 and no event fires.
    /// </summary>
    public DateTimeOffset? DateDictated { get { return _DateDictated; } set { if (_DateDictated != value) { _DateDictated = value; OnPropertyChanged("DateDictated"); } } }

    private DateTimeOffset? _AppointmentDate;
    public DateTimeOffset? AppointmentDate { get { return _AppointmentDate; } set { if (_AppointmentDate != value) { _AppointmentDate = value; OnPropertyChanged("AppointmentDate"); } } }

    private ObservableCollection<AssociateViewModel> _Associates;
    /// <summary>
    /// Only replacing the whole collection raises PropertyChanged here; adding or removing items is
    /// reported by the collection's own CollectionChanged event, which a listener on this class
    /// alone does not see.
    /// </summary>
    public ObservableCollection<AssociateViewModel> Associates
    {
      get { return _Associates; }
      set { if (_Associates != value) { _Associates = value; OnPropertyChanged("Associates"); } }
    }

    private ObservableCollection<SignatureViewModel> _Signatures;
    public ObservableCollection<SignatureViewModel> Signatures
    {
      get { return _Signatures; }
      set { if (_Signatures != value) { _Signatures = value; OnPropertyChanged("Signatures"); } }
    }

    private string _Comment;
    /// <summary>
    /// String != compares contents, so an equal string built elsewhere raises nothing, while null
    /// and the empty string count as different values.
    /// </summary>
    public string Comment { get { return _Comment; } set { if (_Comment != value) { _Comment = value; OnPropertyChanged("Comment"); } } }

    private ObservableCollection<TagViewModel> _Tags;
    public ObservableCollection<TagViewModel> Tags
    {
      get { return _Tags; }
      set { if (_Tags != value) { _Tags = value; OnPropertyChanged("Tags"); } }
    }

    /// <summary>
    /// Each setter passes its name as a string literal, so renaming a property without changing its
    /// literal leaves bindings that match on the name without updates.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      // With no subscribers the event field is null, so this check avoids a NullReferenceException
      // and the change simply goes unreported.
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
