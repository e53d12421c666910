// The About dialog: destination of the AbtModalSegue (see ViewController.PrepareForSegue).
using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    [Register("AboutUsDlg")]
    public partial class AboutUsDlg : NSViewController
    {
        public ViewController Presentor { get; set; }

        public AboutUsDlg(IntPtr handle) : base(handle)
        {
        }
    }
}
