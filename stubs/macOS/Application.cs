// Stand-in for the macOS host's AppKit application, window, view controller, alert and open panel
// (Xamarin.Mac names and signatures), written from the app's calls; alerts and panels are answered by the
// host loop (Host.cs) from typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
    public enum NSWindowButton : ulong
    {
        CloseButton = 0
    }

    public enum NSAlertStyle : ulong
    {
        Warning = 0,
        Informational = 1,
        Critical = 2
    }

    public enum NSAlertButtonReturn : long
    {
        First = 1000,
        Second = 1001,
        Third = 1002
    }

    public enum NSImageName
    {
        Caution,
        StatusAvailable,
        StatusWarning
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual void WillTerminate(NSNotification notification)
        {
        }
    }

    public class NSApplication : NSObject
    {
        public static NSApplication SharedApplication { get; } = new NSApplication();

        public virtual NSApplicationDelegate Delegate { get; set; }

        // Main (Host.Run) loads the storyboard and runs the main-thread queue. A Mac user always has
        // ~/Desktop; .NET on Linux gives "" for a missing one, so it is made here.
        public static void Init()
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop"));
        }

        public static void Main(string[] args)
        {
            Host.Run();
        }

        // There is one app and one window on this host: it is always in front.
        public virtual void ActivateIgnoringOtherApps(bool flag)
        {
        }
    }

    public class NSWindow : NSObject
    {
        private readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton>();

        public virtual string Title { get; set; } = "";

        public virtual NSButton StandardWindowButton(NSWindowButton b)
        {
            NSButton button;
            if (!buttons.TryGetValue(b, out button))
            {
                button = new NSButton();
                buttons[b] = button;
            }
            return button;
        }
    }

    public class NSStoryboardSegue : NSObject
    {
        internal NSStoryboardSegue(string identifier, NSObject destination)
        {
            Identifier = identifier;
            DestinationController = destination;
        }

        public virtual string Identifier { get; }

        public virtual NSObject DestinationController { get; }
    }

    public class NSViewController : NSObject
    {
        private NSView view;
        private bool loaded;

        public NSViewController(IntPtr handle) : base(handle)
        {
        }

        internal void SetView(NSView root)
        {
            view = root;
        }

        // As AppKit: the first access loads the view and calls ViewDidLoad.
        public virtual NSView View
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    if (view == null)
                    {
                        view = new NSView();
                    }
                    ViewDidLoad();
                }
                return view;
            }
        }

        public virtual NSObject RepresentedObject { get; set; }

        public virtual void AwakeFromNib()
        {
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear()
        {
        }

        public virtual void ViewWillDisappear()
        {
        }

        public virtual void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
        }

        public virtual void DismissController(NSObject sender)
        {
            Host.Dismiss(this);
        }
    }

    public class NSImage : NSObject
    {
        private NSImage()
        {
        }

        public static NSImage ImageNamed(NSImageName name)
        {
            return new NSImage();
        }
    }

    public class NSAlert : NSObject
    {
        private readonly List<NSButton> buttons = new List<NSButton>();

        public virtual NSAlertStyle AlertStyle { get; set; }

        public virtual NSImage Icon { get; set; }

        public virtual string MessageText { get; set; } = "";

        public virtual string InformativeText { get; set; } = "";

        public virtual NSButton AddButton(string title)
        {
            var button = new NSButton { Title = title, Tag = 1000 + buttons.Count };
            buttons.Add(button);
            return button;
        }

        // Prints the alert as one line and answers with the next `reply`, else the first button.
        public virtual nint RunModal()
        {
            string titles = buttons.Count == 0 ? "OK" : string.Join(",", buttons.Select(b => b.Title));
            Host.Out("ALERT: " + Host.OneLine(MessageText) + " | " + Host.OneLine(InformativeText) + " [" + titles + "]");
            nint reply;
            return Host.Replies.TryDequeue(out reply) ? reply : (nint)1000;
        }
    }

    public class NSOpenPanel : NSObject
    {
        private NSUrl[] urls = new NSUrl[0];

        public static NSOpenPanel OpenPanel
        {
            get { return new NSOpenPanel(); }
        }

        public virtual bool CanChooseFiles { get; set; } = true;

        public virtual bool CanChooseDirectories { get; set; }

        public virtual bool AllowsMultipleSelection { get; set; }

        public virtual bool CanSelectHiddenExtension { get; set; }

        public virtual bool ShowsHiddenFiles { get; set; }

        public virtual string[] AllowedFileTypes { get; set; }

        public virtual NSUrl Url
        {
            get { return urls.FirstOrDefault(); }
        }

        public virtual NSUrl[] Urls
        {
            get { return urls; }
        }

        // OK (1) with the paths of the next `choose`, else cancelled (0).
        public virtual nint RunModal()
        {
            string[] paths;
            if (!Host.Choices.TryDequeue(out paths))
            {
                return 0;
            }
            urls = paths.Select(p => new NSUrl(p)).ToArray();
            return 1;
        }
    }
}
