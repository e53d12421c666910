// The licence dialog: destination of the LicModalSegue (see ViewController.PrepareForSegue). It holds
// no activation logic; nothing raises HideActButton.
using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    [Register("ActivateLicDlg")]
    public partial class ActivateLicDlg : NSViewController
    {
#pragma warning disable CS0067
        public event EventHandler HideActButton;
#pragma warning restore CS0067

        public ViewController Presentor { get; set; }

        public ActivateLicDlg(IntPtr handle) : base(handle)
        {
        }
    }
}
