// Replacement for Aspose.Words' License, written from the app's calls: keeps the licence data and unlocks nothing.
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        private byte[] data;

        public void SetLicense(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            data = copy.ToArray();
        }
    }
}
