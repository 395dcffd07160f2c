using System.Collections.Generic;

namespace Solridex.Model.HeaderConfiguration.Demographics
{
    /// <summary>
    /// The header's fields, in the order they are shown.
    /// </summary>
    public class DemographicConfiguration
    {
        public List<DemographicControl> Controls { get; set; }
    }
}
