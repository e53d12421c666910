// PLAIN STAND-IN for Syncfusion.Licensing, written from the app's call: RegisterLicense keeps nothing and
// unlocks nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
