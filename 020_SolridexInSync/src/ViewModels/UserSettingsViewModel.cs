/*
 * Holds per-user settings that can be bound, cached and round-tripped through XML. WriteXml emits
 * one child element per set value; ReadXml reads them back in any order until the enclosing end
 * tag, and Clone copies the same three values from another instance, both through the setters so
 * PropertyChanged fires.
 */
using Solridex.InSync.Common;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.ViewModels
{
  public class UserSettingsViewModel: INotifyPropertyChanged, ICacheable, IXmlSerializable
  {
    #region PropertyChanged set up
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion PropertyChanged set up

    private int _SessionTimeout;
    public int SessionTimeout
    {
      get { return _SessionTimeout; }
      set
      {
        if (_SessionTimeout != value)
        {
          _SessionTimeout = value;
          OnPropertyChanged("SessionTimeout");
        }
      }
    }

    private bool? _CanSaveInSyncPassword;
    public bool? CanSaveInSyncPassword
    {
      get { return _CanSaveInSyncPassword; }
      set
      {
        if (_CanSaveInSyncPassword != value)
        {
          _CanSaveInSyncPassword = value;
          OnPropertyChanged("CanSaveInSyncPassword");
        }
      }
    }
    private string _EmailVerificationPolicy;

    public string EmailVerificationPolicy
    {
      get { return _EmailVerificationPolicy; }
      set
      {
        if (_EmailVerificationPolicy != value)
        {
          _EmailVerificationPolicy = value;
          OnPropertyChanged("EmailVerificationPolicy");
        }
      }
    }

    public void WriteXml(XmlWriter writer)
    {
      writer.WriteElementString(nameof(SessionTimeout), SessionTimeout.ToString());

      // A null value is left out, so reading the XML back keeps whatever value the property
      // already held; "True" or "False" from ToString parses back with bool.TryParse.
      if (CanSaveInSyncPassword.HasValue)
        writer.WriteElementString(nameof(CanSaveInSyncPassword), CanSaveInSyncPassword.ToString());

      if (EmailVerificationPolicy != null)
        writer.WriteElementString(nameof(EmailVerificationPolicy), EmailVerificationPolicy.ToString());
    }

    public void ReadXml(XmlReader reader)
    {
      while (reader.Read())
      {
        switch (reader.NodeType)
        {
          case XmlNodeType.Element:
            // Empty elements such as <SessionTimeout/> are skipped and, having no end tag, cannot
            // end the loop.
            if (!reader.IsEmptyElement)
            {
              switch (reader.LocalName)
              {
                case nameof(SessionTimeout):
                  // Text that does not parse, such as "abc", leaves the previous value in place.
                  if (int.TryParse(reader.ReadString(), out var tempInt))
                  {
                    SessionTimeout = tempInt;
                  }

                  break;

                case nameof(CanSaveInSyncPassword):
                  if (bool.TryParse(reader.ReadString(), out var tempBool))
                  {
                    CanSaveInSyncPassword = tempBool;
                  }

                  break;

                case nameof(EmailVerificationPolicy):
                  EmailVerificationPolicy = reader.ReadString();
                  break;

                default:
                  // Disposing the subtree reader skips the unknown element's children, so their
                  // end tags cannot trigger the return below.
                  reader.ReadSubtree().Dispose();
                  break;
              }
            }
            break;

          case XmlNodeType.EndElement:
            return;
        }
      }
    }

    public System.Xml.Schema.XmlSchema GetSchema()
    {
      return null;
    }

    #region ICacheable Implementation

    public void Clone(ICacheable cloneObject)
    {
      // Passing any other ICacheable type makes this cast throw InvalidCastException.
      var cachedObject = (UserSettingsViewModel)cloneObject;
      this.SessionTimeout = cachedObject.SessionTimeout;
      this.CanSaveInSyncPassword = cachedObject.CanSaveInSyncPassword;
      this.EmailVerificationPolicy = cachedObject.EmailVerificationPolicy;
    }

    #endregion ICacheable Implementation
  }
}
