// PLAIN STAND-IN for Syncfusion.Licensing, written from the app's call: RegisterLicense keeps the key and
// unlocks nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string licenseKey;

        public static void RegisterLicense(string licenseKey)
        {
            SyncfusionLicenseProvider.licenseKey = licenseKey;
        }
    }
}
