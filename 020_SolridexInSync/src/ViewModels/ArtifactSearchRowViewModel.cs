using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solridex.InSync.ViewModels
{
  /// <summary>
  /// One result row of the artifact search. FieldValues holds the row's values keyed by the
  /// field's hash string, which the grid columns bind to; the links name the patient, visit and
  /// order the row belongs to.
  /// </summary>
  public class ArtifactSearchRowViewModel : INotifyPropertyChanged
  {
    public ArtifactSearchRowViewModel()
    {
      FieldValues = new Dictionary<string, object>();
    }

    private Uri _Id;
    public Uri Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } } }

    private Uri _PatientLink;
    public Uri PatientLink { get { return _PatientLink; } set { if (_PatientLink != value) { _PatientLink = value; OnPropertyChanged("PatientLink"); } } }

    private Uri _PatientVisitLink;
    public Uri PatientVisitLink { get { return _PatientVisitLink; } set { if (_PatientVisitLink != value) { _PatientVisitLink = value; OnPropertyChanged("PatientVisitLink"); } } }

    private Uri _PatientOrderLink;
    public Uri PatientOrderLink { get { return _PatientOrderLink; } set { if (_PatientOrderLink != value) { _PatientOrderLink = value; OnPropertyChanged("PatientOrderLink"); } } }

    private bool _IsChecked;
    public bool IsChecked { get { return _IsChecked; } set { if (_IsChecked != value) { _IsChecked = value; OnPropertyChanged("IsChecked"); } } }

    public Dictionary<string, object> FieldValues { get; }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
