/*
 * Holds a client's password complexity rules, each nullable so that null means not set, and keeps
 * a derived HasRequirements flag current. Every setter that changes a value calls
 * OnPropertyChanged, which raises PropertyChanged and then recomputes HasRequirements from all
 * nine rules. WriteXml and ReadXml exchange the rules as child elements, and Clone copies them
 * through the same setters, so HasRequirements follows loaded or copied data. HasRequirements is
 * never written and is null on a new instance until the first change.
 */
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solridex.InSync.Common;

namespace Solridex.InSync.ViewModels
{
    public class ClientPasswordComplexitySettingsViewModel : INotifyPropertyChanged, ICacheable, IXmlSerializable
    {
        #region Fields

        private int? _HistoryCount;
        private bool? _IsCaseSensitive;
        private int? _MinimumLength;
        private int? _PatternLength;
        private bool? _RequireLowerCase;
        private bool? _RequireNumerical;
        private bool? _RequireSpecial;
        private bool? _RequireUpperCase;
        private int? _UsernamePatternLength;
        #endregion Fields

        #region Constructors

        #endregion Constructors

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Recomputing after each change means the HasRequirements event follows the event of the
        /// property that caused it. When HasRequirements itself changes, this runs again and
        /// SetHasRequirements computes the same value. The setter's equality check then returns,
        /// ending the recursion after one extra pass.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            SetHasRequirements();
        }

        #endregion Methods

        #region Properties

        public int? HistoryCount
        {
            get { return _HistoryCount; }
            set
            {
                if (_HistoryCount == value) return;
                _HistoryCount = value;
                OnPropertyChanged("HistoryCount");
            }
        }
        public bool? IsCaseSensitive
        {
            get { return _IsCaseSensitive; }
            set
            {
                if (_IsCaseSensitive == value) return;
                _IsCaseSensitive = value;
                OnPropertyChanged("IsCaseSensitive");
            }
        }
        public int? MinimumLength
        {
            get { return _MinimumLength; }
            set
            {
                if (_MinimumLength == value) return;
                _MinimumLength = value;
                OnPropertyChanged("MinimumLength");
            }
        }
        public int? PatternLength
        {
            get { return _PatternLength; }
            set
            {
                if (_PatternLength == value) return;
                _PatternLength = value;
                OnPropertyChanged("PatternLength");
            }
        }
        public bool? RequireLowerCase
        {
            get { return _RequireLowerCase; }
            set
            {
                if (_RequireLowerCase == value) return;
                _RequireLowerCase = value;
                OnPropertyChanged("RequireLowerCase");
            }
        }
        public bool? RequireNumerical
        {
            get { return _RequireNumerical; }
            set
            {
                if (_RequireNumerical == value) return;
                _RequireNumerical = value;
                OnPropertyChanged("RequireNumerical");
            }
        }
        public bool? RequireSpecial
        {
            get { return _RequireSpecial; }
            set
            {
                if (_RequireSpecial == value) return;
                _RequireSpecial = value;
                OnPropertyChanged("RequireSpecial");
            }
        }
        public bool? RequireUpperCase
        {
            get { return _RequireUpperCase; }
            set
            {
                if (_RequireUpperCase == value) return;
                _RequireUpperCase = value;
                OnPropertyChanged("RequireUpperCase");
            }
        }
        public int? UsernamePatternLength
        {
            get { return _UsernamePatternLength; }
            set
            {
                if (_UsernamePatternLength == value) return;
                _UsernamePatternLength = value;
                OnPropertyChanged("UsernamePatternLength");
            }
        }

        /// <summary>
        /// Starts null. Once any rule changes, it holds true or false, and even a direct null
        /// assignment triggers a recompute that replaces it.
        /// </summary>
        private bool? _HasRequirements;
        private void SetHasRequirements()
        {
            // A rule counts as unset when it is null, 0 or false. Any other value, including a
            // negative number, makes this true. Example: MinimumLength = 8 with all else null
            // gives true, and setting it back to 0 gives false.
            if ((HistoryCount == null || HistoryCount == 0) &&
                (IsCaseSensitive == null || IsCaseSensitive == false) &&
                (MinimumLength == null || MinimumLength == 0) &&
                (PatternLength == null || PatternLength == 0) &&
                (RequireLowerCase == null || RequireLowerCase == false) &&
                (RequireNumerical == null || RequireNumerical == false) &&
                (RequireSpecial == null || RequireSpecial == false) &&
                (RequireUpperCase == null || RequireUpperCase == false) &&
                (UsernamePatternLength == null || UsernamePatternLength == 0))
            {
                HasRequirements = false;
            }
            else
            {
                HasRequirements = true;
            }
        }
        /// <summary>
        /// Any value assigned here is recomputed at once. Setting true while every rule is unset
        /// raises the event with true, then SetHasRequirements sets false and raises it again.
        /// </summary>
        public bool? HasRequirements
        {
            get { return _HasRequirements; }
            set
            {
                if (_HasRequirements == value) return;
                _HasRequirements = value;
                OnPropertyChanged("HasRequirements");
            }
        }


        #endregion Properties
        #region IXmlSerializable
        /// <summary>
        /// Only rules with a value are written. Bools come out as "True" or "False", which
        /// bool.Parse in ReadXml accepts.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            if (HistoryCount != null)
                writer.WriteElementString("HistoryCount", HistoryCount.ToString());
            if (IsCaseSensitive != null)
                writer.WriteElementString("IsCaseSensitive", IsCaseSensitive.ToString());
            if (MinimumLength != null)
                writer.WriteElementString("MinimumLength", MinimumLength.ToString());
            if (PatternLength != null)
                writer.WriteElementString("PatternLength", PatternLength.ToString());
            if (RequireLowerCase != null)
                writer.WriteElementString("RequireLowerCase", RequireLowerCase.ToString());
            if (RequireNumerical != null)
                writer.WriteElementString("RequireNumerical", RequireNumerical.ToString());
            if (RequireSpecial != null)
                writer.WriteElementString("RequireSpecial", RequireSpecial.ToString());
            if (RequireUpperCase != null)
                writer.WriteElementString("RequireUpperCase", RequireUpperCase.ToString());
            if (UsernamePatternLength != null)
                writer.WriteElementString("UsernamePatternLength", UsernamePatternLength.ToString());
        }

        /// <summary>
        /// There is no Read at the loop head, because ReadElementContentAsInt and
        /// ReadElementContentAsString already leave the reader on the node after the element they
        /// consume. An extra Read there would skip the next sibling, so each branch either consumes
        /// an element or steps once.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Moves off the node the reader starts on, normally the wrapping element's start tag.
            reader.Read();
            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        {
                            // An empty element like <MinimumLength/> is stepped over, and the rule
                            // keeps its current value.
                            if (reader.IsEmptyElement) { reader.Read(); break; }
                            var name = reader.LocalName;

                            switch (name)
                            {
                                case "HistoryCount":
                                    // Non-integer content makes this throw. Rules read before that
                                    // point stay applied.
                                    HistoryCount = reader.ReadElementContentAsInt();
                                    break;

                                case "IsCaseSensitive":
                                    // bool.Parse accepts "True" or "False" in any letter case and
                                    // throws on other text, such as "1" or "yes".
                                    IsCaseSensitive = bool.Parse(reader.ReadElementContentAsString());
                                    break;

                                case "MinimumLength":
                                    MinimumLength = reader.ReadElementContentAsInt();
                                    break;

                                case "PatternLength":
                                    PatternLength = reader.ReadElementContentAsInt();
                                    break;

                                case "RequireLowerCase":
                                    RequireLowerCase = bool.Parse(reader.ReadElementContentAsString());
                                    break;

                                case "RequireNumerical":
                                    RequireNumerical = bool.Parse(reader.ReadElementContentAsString());
                                    break;

                                case "RequireSpecial":
                                    RequireSpecial = bool.Parse(reader.ReadElementContentAsString());
                                    break;

                                case "RequireUpperCase":
                                    RequireUpperCase = bool.Parse(reader.ReadElementContentAsString());
                                    break;

                                case "UsernamePatternLength":
                                    UsernamePatternLength = reader.ReadElementContentAsInt();
                                    break;

                                default:
                                    // Disposing the unread subtree reader puts this reader on the
                                    // unknown element's end tag, and the following Read moves past
                                    // it. The whole element, with any nested children, is skipped.
                                    using (reader.ReadSubtree())
                                    {
                                    }
                                    reader.Read();
                                    break;
                            }
                            break;
                        }
                    case System.Xml.XmlNodeType.EndElement:
                        // The wrapper's closing tag ends reading with the reader left on it.
                        // Reaching the end of the input also ends the loop.
                        return;
                    default:
                        // Whitespace, text, comments and other non-element nodes are stepped over
                        // one at a time.
                        reader.Read();
                        break;
                }
            }

        }
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Copies all nine rules through the setters, so each changed rule raises its event and
        /// HasRequirements is recomputed. Any other ICacheable type throws InvalidCastException at
        /// the cast.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            var other = (ClientPasswordComplexitySettingsViewModel)cloneObject;
            HistoryCount = other.HistoryCount;
            IsCaseSensitive = other.IsCaseSensitive;
            MinimumLength = other.MinimumLength;
            PatternLength = other.PatternLength;
            RequireLowerCase = other.RequireLowerCase;
            RequireNumerical = other.RequireNumerical;
            RequireSpecial = other.RequireSpecial;
            RequireUpperCase = other.RequireUpperCase;
            UsernamePatternLength = other.UsernamePatternLength;
        }
        #endregion IXmlSerializable
    }
}
