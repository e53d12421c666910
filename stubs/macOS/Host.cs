// Part of the macOS host stand-in: what NSApplication.Main does here. Loads Info.plist's main storyboard,
// shows its initial window, then runs the main-thread queue and the typed commands read from stdin
// (show, click, type, pick, rows, tick, choose, reply, wait, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
    internal static class Host
    {
        private static readonly object writeLock = new object();
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static readonly BlockingCollection<Action> input = new BlockingCollection<Action>();
        private static readonly List<Scene> presented = new List<Scene>();
        private static Storyboard storyboard;
        private static Scene main;
        internal static readonly ConcurrentQueue<nint> Replies = new ConcurrentQueue<nint>();
        internal static readonly ConcurrentQueue<string[]> Choices = new ConcurrentQueue<string[]>();

        internal static void Post(Action action)
        {
            queue.Add(action);
        }

        internal static void Out(string line)
        {
            lock (writeLock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        internal static string OneLine(string text)
        {
            return (text ?? "").Replace("\r", "").Replace("\n", " ");
        }

        /// <summary>
        /// Stands in for NSApplication.Main. Instead of the AppKit event loop, it runs only posted
        /// actions and stdin commands. A posted action is always taken first, and the loop blocks
        /// on both sources when neither has work. The loop itself never ends; the process is left
        /// through Environment.Exit in Quit.
        /// </summary>
        internal static void Run()
        {
            string dir = AppContext.BaseDirectory;
            storyboard = new Storyboard(Path.Combine(dir, PlistString(Path.Combine(dir, "Info.plist"), "NSMainStoryboardFile") + ".storyboard"));
            NSApplication.SharedApplication.Delegate = storyboard.CreateAppDelegate();
            string title;
            XElement content = storyboard.ContentOf(storyboard.Element(storyboard.InitialId), out title);
            main = storyboard.Instantiate(content, title);
            Appear(main);
            NSApplication.SharedApplication.Delegate?.DidFinishLaunching(new NSNotification());
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    string command = line;
                    input.Add(() => Execute(command));
                }
                input.Add(Quit);
            });
            reader.IsBackground = true;
            reader.Start();
            var sources = new[] { queue, input };
            while (true)
            {
                Action action;
                if (!queue.TryTake(out action))
                {
                    BlockingCollection<Action>.TakeFromAny(sources, out action);
                }
                Guard(action);
            }
        }

        private static string PlistString(string path, string key)
        {
            XElement k = XDocument.Load(path).Descendants("key").First(e => e.Value == key);
            return k.ElementsAfterSelf().First().Value;
        }

        // Appearance as AppKit orders it: View (loads it, ViewDidLoad), AwakeFromNib, ViewWillAppear.
        private static void Appear(Scene scene)
        {
            NSView view = scene.Controller.View;
            scene.Controller.AwakeFromNib();
            scene.Controller.ViewWillAppear();
        }

        /// <summary>
        /// Every segue is treated as a dialog stacked over the window, whatever its kind in the
        /// storyboard. AppKit instead shows the destination as a window, a sheet, a modal window or
        /// a popover according to the segue kind.
        /// </summary>
        internal static void PerformSegue(Scene source, string identifier, XElement destination, NSObject sender)
        {
            string title;
            XElement content = storyboard.ContentOf(destination, out title);
            Scene scene = storyboard.Instantiate(content, title);
            source.Controller.PrepareForSegue(new NSStoryboardSegue(identifier, scene.Controller), sender);
            presented.Add(scene);
            Appear(scene);
        }

        /// <summary>
        /// Only ViewWillDisappear is called before the scene is forgotten, whereas AppKit also
        /// sends ViewDidDisappear when a presented controller goes away. A controller that is not
        /// among the presented scenes is ignored.
        /// </summary>
        internal static void Dismiss(NSViewController controller)
        {
            Scene scene = presented.FirstOrDefault(s => s.Controller == controller);
            if (scene != null)
            {
                controller.ViewWillDisappear();
                presented.Remove(scene);
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                Out("ERROR: " + ex.GetType().Name + ": " + OneLine(ex.Message));
            }
        }

        private static void Execute(string line)
        {
            string[] p = line.Trim().Split(' ', 3);
            string name = p.Length > 1 ? p[1] : "";
            string rest = p.Length > 2 ? p[2] : "";
            switch (p[0])
            {
                case "":
                    return;
                case "show":
                    Print(presented.Count > 0 ? presented[presented.Count - 1] : main);
                    return;
                case "choose":
                    // A double-quoted path is one path; unquoted ones split on spaces.
                    string[] paths = line.Trim().Substring(6).Split('"').SelectMany((part, i) => i % 2 == 1 ? new[] { part } : part.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
                    if (paths.Length == 0)
                    {
                        Out("ERROR: choose needs a path");
                        return;
                    }
                    Choices.Enqueue(paths);
                    return;
                case "reply":
                    Replies.Enqueue(nint.Parse(name, CultureInfo.InvariantCulture));
                    return;
                case "quit":
                    Quit();
                    return;
                case "click":
                    var control = Find<NSControl>(name, "control");
                    if (control != null && Usable(control, name, true))
                    {
                        Click(control);
                    }
                    return;
                case "type":
                    var field = Find<NSTextField>(name, "text field");
                    if (field != null && Usable(field, name, true))
                    {
                        if (!field.Editable)
                        {
                            Out("ERROR: " + name + " is not editable");
                            return;
                        }
                        field.StringValue = rest;
                    }
                    return;
                case "pick":
                    var popup = Find<NSPopUpButton>(name, "pop-up");
                    if (popup != null && Usable(popup, name, true))
                    {
                        int index = popup.Items.FindIndex(m => m.Title == rest);
                        if (index < 0)
                        {
                            Out("ERROR: " + name + " has no item " + rest);
                            return;
                        }
                        popup.SelectItem(index);
                        popup.SendAction();
                    }
                    return;
                case "rows":
                    var table = Find<NSTableView>(name, "table");
                    if (table != null && Usable(table, name, true))
                    {
                        int[] rows = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                        if (rows.Any(r => r < 0 || r >= table.RowCount))
                        {
                            Out("ERROR: " + name + " has no such row");
                            return;
                        }
                        table.Selection = new SortedSet<int>(rows.Where(r => table.Delegate == null || table.Delegate.ShouldSelectRow(table, r)));
                    }
                    return;
                case "tick":
                    var outline = Find<NSOutlineView>(name, "outline");
                    if (outline != null && Usable(outline, name, true))
                    {
                        var all = outline.Rows();
                        int row = int.Parse(rest.Trim(), CultureInfo.InvariantCulture);
                        NSButton box = row >= 0 && row < all.Count ? Find<NSButton>(RowView(outline, all[row].Key)) : null;
                        if (box == null)
                        {
                            Out("ERROR: " + name + " row " + rest + " has no check box");
                        }
                        else if (Usable(box, name + " row " + rest, false))
                        {
                            Click(box);
                        }
                    }
                    return;
                case "wait":
                    var target = Find<NSView>(name, "control");
                    if (target != null)
                    {
                        Wait(target, name, rest);
                    }
                    return;
            }
            Out("ERROR: unknown command " + p[0]);
        }

        // A name of the top dialog first, then of the window; a cell's name stands for its control.
        private static T Find<T>(string name, string what) where T : class
        {
            foreach (Scene scene in presented.AsEnumerable().Reverse().Concat(new[] { main }))
            {
                NSObject found;
                if (scene.Names.TryGetValue(name, out found) && found != null)
                {
                    object o = found is NSCell ? ((NSCell)found).Control : found;
                    if (!(o is T))
                    {
                        Out("ERROR: " + name + " is not a " + what);
                    }
                    return o as T;
                }
            }
            Out("ERROR: unknown name " + name);
            return null;
        }

        private static T Find<T>(NSView view) where T : NSView
        {
            if (view == null || view is T)
            {
                return (T)view;
            }
            return view.Subviews.Select(Find<T>).FirstOrDefault(v => v != null);
        }

        // Shown: neither it nor any ancestor hidden, and inside a window (not in an unselected tab).
        private static bool Shown(NSView v)
        {
            for (; v != null; v = v.Superview)
            {
                if (v.Hidden)
                {
                    return false;
                }
                if (v.OwnWindow != null)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Usable(NSControl c, string name, bool inWindow)
        {
            if (inWindow ? !Shown(c) : c.Hidden)
            {
                Out("ERROR: " + name + " is hidden");
                return false;
            }
            if (!c.Enabled)
            {
                Out("ERROR: " + name + " is disabled");
                return false;
            }
            return true;
        }

        // State as AppKit changes it on a click (radio on and its group off; check box toggled), then the action.
        private static void Click(NSControl control)
        {
            var button = control as NSButton;
            if (button != null && button.ButtonType == NSButtonType.Radio)
            {
                button.State = NSCellStateValue.On;
                foreach (NSButton other in (button.Superview?.Subviews ?? new NSView[0]).OfType<NSButton>())
                {
                    if (other != button && other.ButtonType == NSButtonType.Radio && other.Selector == button.Selector)
                    {
                        other.State = NSCellStateValue.Off;
                    }
                }
            }
            else if (button != null && button.ButtonType == NSButtonType.Switch)
            {
                button.State = button.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            }
            control.SendAction();
        }

        private static void Wait(NSView target, string name, string rest)
        {
            string[] words = rest.Split(' ');
            double seconds;
            string text = rest;
            if (words.Length > 1 && double.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                text = string.Join(" ", words.Take(words.Length - 1));
            }
            else
            {
                seconds = 600;
            }
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Text(target).Contains(text))
            {
                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    Out("TIMEOUT " + name);
                    return;
                }
                Action action;
                if (queue.TryTake(out action, left < TimeSpan.FromMilliseconds(100) ? left : TimeSpan.FromMilliseconds(100)))
                {
                    Guard(action);
                }
            }
        }

        // Closing the window as its close button does; the app may end the process itself.
        private static void Quit()
        {
            // AppKit ends the app after its last window closes only when the delegate's
            // ApplicationShouldTerminateAfterLastWindowClosed returns true. This stub instead
            // always calls WillTerminate and then exits with code 0.
            main.Window.StandardWindowButton(NSWindowButton.CloseButton).State = NSCellStateValue.On;
            Guard(main.Controller.ViewWillDisappear);
            Guard(() => NSApplication.SharedApplication.Delegate?.WillTerminate(new NSNotification()));
            Environment.Exit(0);
        }

        private static void Print(Scene scene)
        {
            Out("window: " + OneLine(scene.Window.Title));
            var lines = new List<string>();
            NSTabView tabs = null;
            Walk(scene, scene.Root, lines, ref tabs);
            if (tabs != null && tabs.Selected != null)
            {
                string tab;
                Out("tab: " + (scene.NameOf.TryGetValue(tabs.Selected, out tab) ? tab : tabs.Selected.Label));
                NSTabView inner = tabs;
                foreach (NSView v in tabs.Selected.View.Subviews)
                {
                    Walk(scene, v, lines, ref inner);
                }
            }
            lines.ForEach(Out);
        }

        private static void Walk(Scene scene, NSView v, List<string> lines, ref NSTabView tabs)
        {
            if (v.Hidden)
            {
                return;
            }
            if (v is NSTabView)
            {
                tabs = tabs ?? (NSTabView)v;
                return;
            }
            string name;
            string kind = Kind(v);
            if (kind != null && scene.NameOf.TryGetValue(v, out name))
            {
                string line = name + " " + kind + ": " + OneLine(Text(v));
                if (kind == "radio" || kind == "check")
                {
                    line += " (" + ((NSButton)v).State.ToString().ToLowerInvariant() + ")";
                }
                var control = v as NSControl;
                if (control != null && !control.Enabled)
                {
                    line += " [disabled]";
                }
                lines.Add(line);
                Rows(v as NSTableView, lines);
            }
            foreach (NSView sub in v.Subviews)
            {
                Walk(scene, sub, lines, ref tabs);
            }
        }

        private static void Rows(NSTableView table, List<string> lines)
        {
            var outline = table as NSOutlineView;
            if (outline != null)
            {
                var rows = outline.Rows();
                for (int i = 0; i < rows.Count; i++)
                {
                    NSView view = RowView(outline, rows[i].Key);
                    NSButton box = Find<NSButton>(view);
                    string title = box != null && box.Title != "" ? box.Title : Find<NSTextField>(view)?.StringValue ?? "";
                    string state = box == null ? "" : "[" + box.State.ToString().ToLowerInvariant() + "] ";
                    lines.Add("  " + i + ": " + new string(' ', 2 * rows[i].Value) + state + OneLine(title));
                }
            }
            else if (table != null)
            {
                int count = table.RowCount;
                for (int r = 0; r < count; r++)
                {
                    var cells = table.Columns.Select(col => CellText(table.Delegate?.GetViewForItem(table, col, r)));
                    lines.Add("  row " + r + (table.Selection.Contains(r) ? "*" : "") + ": " + string.Join(" | ", cells));
                }
            }
        }

        private static NSView RowView(NSOutlineView outline, NSObject item)
        {
            return outline.Delegate?.GetView(outline, outline.Columns.FirstOrDefault(), item);
        }

        private static string CellText(NSView view)
        {
            return OneLine(Find<NSTextField>(view)?.StringValue ?? Find<NSButton>(view)?.Title ?? "");
        }

        private static string Kind(NSView v)
        {
            var button = v as NSButton;
            if (v is NSPopUpButton)
            {
                return "popup";
            }
            if (button != null)
            {
                return button.ButtonType == NSButtonType.Radio ? "radio" : button.ButtonType == NSButtonType.Switch ? "check" : "button";
            }
            return v is NSSecureTextField ? "secure" : v is NSComboBox ? "combo" : v is NSTextField ? "text"
                : v is NSProgressIndicator ? "progress" : v is NSBox ? "box" : v is NSOutlineView ? "outline" : v is NSTableView ? "table" : null;
        }

        private static string Text(NSView v)
        {
            if (v is NSPopUpButton)
            {
                return ((NSPopUpButton)v).SelectedItem?.Title ?? "";
            }
            if (v is NSButton)
            {
                return ((NSButton)v).Title;
            }
            if (v is NSTextField)
            {
                return ((NSTextField)v).StringValue ?? "";
            }
            if (v is NSProgressIndicator)
            {
                return ((NSProgressIndicator)v).DoubleValue.ToString(CultureInfo.InvariantCulture);
            }
            return v is NSBox ? ((NSBox)v).Title : "";
        }
    }
}
