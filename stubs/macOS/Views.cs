// Stand-in for the macOS host's AppKit views and controls (Xamarin.Mac names and signatures), written from
// the app's calls; the storyboard loader (Storyboard.cs) builds them and the host loop (Host.cs) drives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation;

namespace AppKit
{
    public enum NSCellStateValue : long
    {
        Mixed = -1,
        Off = 0,
        On = 1
    }

    public enum NSButtonType : ulong
    {
        Switch = 3,
        Radio = 4,
        MomentaryPushIn = 7
    }

    public enum NSLineBreakMode : ulong
    {
        TruncatingTail = 4
    }

    public class NSColor : NSObject
    {
        public static NSColor White { get; } = new NSColor();

        public static NSColor Clear { get; } = new NSColor();
    }

    public class NSAppearance : NSObject
    {
        internal NSAppearance(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class NSView : NSObject
    {
        private readonly List<NSView> subviews = new List<NSView>();
        internal NSView Superview;
        internal NSWindow OwnWindow;

        public virtual bool Hidden { get; set; }

        public virtual string ToolTip { get; set; }

        public virtual string Identifier { get; set; }

        public virtual NSView[] Subviews
        {
            get { return subviews.ToArray(); }
        }

        public virtual NSWindow Window
        {
            get { return OwnWindow ?? Superview?.Window; }
        }

        // The host draws no dark mode: every view has the light system appearance.
        public virtual NSAppearance EffectiveAppearance
        {
            get { return new NSAppearance("NSAppearanceNameAqua"); }
        }

        public virtual void AddSubview(NSView aView)
        {
            aView.RemoveFromSuperview();
            aView.Superview = this;
            subviews.Add(aView);
        }

        internal void RemoveFromSuperview()
        {
            Superview?.subviews.Remove(this);
            Superview = null;
        }
    }

    public class NSCell : NSObject
    {
        internal NSControl Control;

        public virtual bool Enabled { get; set; } = true;

        public virtual NSLineBreakMode LineBreakMode { get; set; }
    }

    public class NSButtonCell : NSCell
    {
    }

    public class NSPopUpButtonCell : NSButtonCell
    {
    }

    public class NSControl : NSView
    {
        private NSCell cell;
        internal string Selector;
        internal Action<NSObject> ActionHandler;

        public NSControl()
        {
            SetCell(new NSCell());
        }

        internal NSCell BaseCell
        {
            get { return cell; }
        }

        internal void SetCell(NSCell value)
        {
            cell = value;
            cell.Control = this;
        }

        public event EventHandler Activated;

        public virtual bool Enabled
        {
            get { return cell.Enabled; }
            set { cell.Enabled = value; }
        }

        public virtual nint Tag { get; set; }

        public virtual string StringValue { get; set; } = "";

        /// <summary>
        /// Only a setter exists here, unlike AppKit, where DoubleValue can also be read; setting it
        /// stores the number as invariant-culture text in StringValue.
        /// </summary>
        public virtual double DoubleValue
        {
            set { StringValue = value.ToString(CultureInfo.InvariantCulture); }
        }

        // A click as AppKit sends it: the Activated event, then the target-action (or segue).
        internal void SendAction()
        {
            Activated?.Invoke(this, EventArgs.Empty);
            ActionHandler?.Invoke(this);
        }
    }

    public class NSButton : NSControl
    {
        internal NSButtonType ButtonType = NSButtonType.MomentaryPushIn;

        public NSButton()
        {
            SetCell(new NSButtonCell());
        }

        public virtual string Title { get; set; } = "";

        public virtual NSCellStateValue State { get; set; }

        public virtual bool AllowsMixedState { get; set; }

        public virtual void SetButtonType(NSButtonType aType)
        {
            ButtonType = aType;
        }
    }

    public class NSMenuItem : NSObject
    {
        internal NSMenuItem(string title)
        {
            Title = title;
        }

        public virtual string Title { get; set; }
    }

    public class NSPopUpButton : NSButton
    {
        internal readonly List<NSMenuItem> Items = new List<NSMenuItem>();
        private int selected = -1;

        public NSPopUpButton()
        {
            SetCell(new NSPopUpButtonCell());
        }

        public virtual NSMenuItem SelectedItem
        {
            get { return selected >= 0 && selected < Items.Count ? Items[selected] : null; }
        }

        public virtual nint IndexOfSelectedItem
        {
            get { return SelectedItem == null ? -1 : selected; }
        }

        public virtual void SelectItem(nint index)
        {
            selected = index >= 0 && index < Items.Count ? (int)index : -1;
        }

        public virtual void AddItem(string title)
        {
            RemoveItem(title);
            Items.Add(new NSMenuItem(title));
            if (selected < 0)
            {
                selected = 0;
            }
        }

        public virtual void RemoveItem(string title)
        {
            int i = Items.FindIndex(m => m.Title == title);
            if (i < 0)
            {
                return;
            }
            Items.RemoveAt(i);
            if (selected > i || selected >= Items.Count)
            {
                selected--;
            }
            if (selected < 0 && Items.Count > 0)
            {
                selected = 0;
            }
        }

        public virtual void RemoveAllItems()
        {
            Items.Clear();
            selected = -1;
        }

        public virtual string[] ItemTitles()
        {
            return Items.Select(m => m.Title).ToArray();
        }
    }

    public class NSTextField : NSControl
    {
        public NSCell Cell
        {
            get { return BaseCell; }
        }

        public virtual NSColor TextColor { get; set; }

        public virtual NSColor BackgroundColor { get; set; }

        public virtual bool Bordered { get; set; }

        public virtual bool Selectable { get; set; }

        public virtual bool Editable { get; set; }
    }

    public class NSSecureTextField : NSTextField
    {
    }

    public class NSComboBox : NSTextField
    {
    }

    // The host draws nothing, so an animation has nothing to show.
    public class NSProgressIndicator : NSView
    {
        public virtual double DoubleValue { get; set; }

        public virtual void StartAnimation(NSObject sender)
        {
        }

        public virtual void StopAnimation(NSObject sender)
        {
        }
    }

    public class NSBox : NSView
    {
        public virtual string Title { get; set; } = "";
    }

    public class NSTabViewItem : NSObject
    {
        internal string Label = "";
        internal NSView View;
    }

    public class NSTabView : NSView
    {
        internal readonly List<NSTabViewItem> Items = new List<NSTabViewItem>();

        public virtual NSTabViewItem Selected { get; private set; }

        public virtual NSTabViewItem Item(nint index)
        {
            return Items[(int)index];
        }

        // As AppKit: only the selected item's view is in the tab view.
        public virtual void Select(NSTabViewItem item)
        {
            if (!Items.Contains(item))
            {
                return;
            }
            Selected?.View.RemoveFromSuperview();
            Selected = item;
            AddSubview(item.View);
        }
    }
}
