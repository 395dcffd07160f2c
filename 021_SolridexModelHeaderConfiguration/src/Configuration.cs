using Solridex.Model.HeaderConfiguration.Demographics;
using Solridex.Model.HeaderConfiguration.Searching;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A header configuration: the demographic fields a dictation shows, and how its patient and
    /// its visit (or order) are searched.
    /// </summary>
    public class Configuration
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public DemographicConfiguration Demographics { get; set; }

        public SearchingConfiguration PatientSearching { get; set; }

        public SearchingConfiguration ArtifactSearching { get; set; }
    }
}
