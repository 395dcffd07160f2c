/*
 * Holds one dictation log entry for binding. It records the file path; the client, user, document
 * type and location used; the dictated and sent times; the receipt code and status; the
 * transcription number; and patient, account and order identifiers. Each setter compares the new
 * value with the stored one and raises PropertyChanged with the property's name only on a change.
 * The class has no other logic.
 */
using System;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  public class DictationLogItemViewModel : INotifyPropertyChanged
  {
    private string _FilePath;

    private ClientViewModel _Client;

    private UserViewModel _User;

    private DocumentTypeViewModel _DocumentType;

    private LocationViewModel _Location;

    private DateTimeOffset? _DateDictated;

    private DateTimeOffset? _DateSent;

    private string _ReceiptCode;

    private string _DictationStatus;

    private int? _TranscriptionID;

    private string _PatientFullName;

    private string _PatientCode;

    private string _AccountNumber;

    private string _OrderNumber;

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copying the delegate first means an unsubscribe on another thread cannot leave a null
    /// between the check and the call.
    /// </summary>
    private void OnPropertyChanged(string propertyName) {
      var Handler = PropertyChanged;
      if (Handler != null) {
        Handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    #region Properties

    /// <summary>
    /// String comparison is by value, so setting the same text again raises nothing.
    /// </summary>
    public string FilePath {
      get { return _FilePath; }
      set {
        if (_FilePath != value) {
          _FilePath = value;
          OnPropertyChanged("FilePath");
        }
      }
    }


    /// <summary>
    /// For the view-model types below, change is judged with ==. That compares references unless
    /// those types define their own operator.
    /// </summary>
    public ClientViewModel Client {
      get { return _Client; }
      set {
        if (_Client != value) {
          _Client = value;
          OnPropertyChanged("Client");
        }
      }
    }


    public UserViewModel User {
      get { return _User; }
      set {
        if (_User != value) {
          _User = value;
          OnPropertyChanged("User");
        }
      }
    }


    public DocumentTypeViewModel DocumentType {
      get { return _DocumentType; }
      set {
        if (_DocumentType != value) {
          _DocumentType = value;
          OnPropertyChanged("DocumentType");
        }
      }
    }


    public LocationViewModel Location {
      get { return _Location; }
      set {
        if (_Location != value) {
          _Location = value;
          OnPropertyChanged("Location");
        }
      }
    }

    /// <summary>
    /// Nullable comparison: null to null raises nothing. Two DateTimeOffset values compare by
    /// instant, so the same moment given with another offset counts as unchanged.
    /// </summary>
    public DateTimeOffset? DateDictated {
      get { return _DateDictated; }
      set {
        if (_DateDictated != value) {
          _DateDictated = value;
          OnPropertyChanged("DateDictated");
        }
      }
    }

    /// <summary>
    /// Stays null until it is set; nothing in this class fills it.
    /// </summary>
    public DateTimeOffset? DateSent {
      get { return _DateSent; }
      set {
        if (_DateSent != value) {
          _DateSent = value;
          OnPropertyChanged("DateSent");
        }
      }
    }

    public string ReceiptCode {
      get { return _ReceiptCode; }
      set {
        if (_ReceiptCode != value) {
          _ReceiptCode = value;
          OnPropertyChanged("ReceiptCode");
        }
      }
    }


    public string DictationStatus {
      get { return _DictationStatus; }
      set {
        if (_DictationStatus != value) {
          _DictationStatus = value;
          OnPropertyChanged("DictationStatus");
        }
      }
    }


    /// <summary>
    /// Nullable number: null counts as distinct from every value, including 0.
    /// </summary>
    public int? TranscriptionID {
      get { return _TranscriptionID; }
      set {
        if (_TranscriptionID != value) {
          _TranscriptionID = value;
          OnPropertyChanged("TranscriptionID");
        }
      }
    }


    public string PatientFullName {
      get { return _PatientFullName; }
      set {
        if (_PatientFullName != value) {
          _PatientFullName = value;
          OnPropertyChanged("PatientFullName");
        }
      }
    }


    public string PatientCode {
      get { return _PatientCode; }
      set {
        if (_PatientCode != value) {
          _PatientCode = value;
          OnPropertyChanged("PatientCode");
        }
      }
    }


    public string AccountNumber {
      get { return _AccountNumber; }
      set {
        if (_AccountNumber != value) {
          _AccountNumber = value;
          OnPropertyChanged("AccountNumber");
        }
      }
    }


    public string OrderNumber {
      get { return _OrderNumber; }
      set {
        if (_OrderNumber != value) {
          _OrderNumber = value;
          OnPropertyChanged("OrderNumber");
        }
      }
    }
    #endregion
  }
}
