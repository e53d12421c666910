// Replacement for Aspose.Words' License, written from the app's calls: keeps nothing, unlocks nothing.
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }
}
