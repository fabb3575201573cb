// Stand-in for Aspose.Email (a paid library, not used here). There is no licence to be had for a
// stand-in, so setting one always fails.
using System;
using System.IO;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The license is not valid for this product.");
        }
    }
}

// Namespaces that the program names in a using directive only.
namespace Aspose.Email.Mime
{
    internal static class NamespaceMarker
    {
    }
}

namespace Aspose.Email.Mapi
{
    internal static class NamespaceMarker
    {
    }
}
