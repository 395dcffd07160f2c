// Stand-in for the vendor's Veracode.Attributes.dll, which no package registry serves. It holds only
// the two attributes that 009 (Solridex.Veracode.Cleansers) puts on its cleanser methods; the vendor's
// static analysis reads them, nothing at run time does.
using System;

namespace Veracode.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CRLFCleanserAttribute : Attribute
    {
        public string UserComment { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FilePathCleanserAttribute : Attribute
    {
        public string UserComment { get; set; }
    }
}
