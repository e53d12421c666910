// Part of the macOS host stand-in: reads an Interface Builder storyboard, creates the stand-in controls of a
// scene, instantiates its controller class by [Register] name, sets [Outlet]s and binds [Action]s and segues.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
    // One instantiated scene: its controller, window, root view and the names that commands use.
    internal class Scene
    {
        public NSViewController Controller;
        public NSWindow Window;
        public NSView Root;
        public readonly Dictionary<string, NSObject> Names = new Dictionary<string, NSObject>();
        public readonly Dictionary<NSObject, string> NameOf = new Dictionary<NSObject, string>();
    }

    internal class Storyboard
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private readonly XDocument doc;
        private readonly Dictionary<string, XElement> byId;
        private readonly Assembly app = Assembly.GetEntryAssembly();

        public Storyboard(string path)
        {
            doc = XDocument.Load(path);
            byId = doc.Descendants().Where(e => e.Attribute("id") != null)
                .GroupBy(e => (string)e.Attribute("id")).ToDictionary(g => g.Key, g => g.First());
        }

        public XElement Element(string id)
        {
            XElement e;
            return id != null && byId.TryGetValue(id, out e) ? e : null;
        }

        public string InitialId
        {
            get { return (string)doc.Root.Attribute("initialViewController"); }
        }

        public NSObject Create(string customClass, Type fallback)
        {
            Type type = fallback;
            if (customClass != null)
            {
                type = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == customClass);
                if (type == null)
                {
                    throw new InvalidOperationException("no class registered as " + customClass);
                }
            }
            // Objects are built through the IntPtr constructor with IntPtr.Zero, not with the
            // native handle that Xamarin.Mac passes when it loads a storyboard. A class without
            // that constructor gets its parameterless one.
            ConstructorInfo ctor = type.GetConstructor(new[] { typeof(IntPtr) });
            return ctor != null ? (NSObject)ctor.Invoke(new object[] { IntPtr.Zero }) : (NSObject)Activator.CreateInstance(type);
        }

        public NSApplicationDelegate CreateAppDelegate()
        {
            // The delegate is found only as a customObject whose class is named AppDelegate.
            // AppKit instead uses whatever object the application's delegate outlet is connected
            // to.
            XElement custom = doc.Descendants("customObject").FirstOrDefault(e => (string)e.Attribute("customClass") == "AppDelegate");
            return custom == null ? null : (NSApplicationDelegate)Create("AppDelegate", null);
        }

        // A window controller's content view controller, or the element itself.
        public XElement ContentOf(XElement e, out string title)
        {
            title = (string)e.Attribute("title");
            if (e.Name != "windowController")
            {
                return e;
            }
            title = (string)e.Element("window")?.Attribute("title");
            XElement segue = e.Element("connections")?.Elements("segue")
                .FirstOrDefault(s => (string)s.Attribute("kind") == "relationship");
            return Element((string)segue?.Attribute("destination"));
        }

        public Scene Instantiate(XElement vc, string title)
        {
            var scene = new Scene();
            var objects = new Dictionary<string, NSObject>();
            var wired = new List<KeyValuePair<NSControl, XElement>>();
            scene.Controller = (NSViewController)Create((string)vc.Attribute("customClass"), typeof(NSViewController));
            objects[(string)vc.Attribute("id")] = scene.Controller;
            scene.Root = new NSView();
            XElement view = vc.Elements("view").FirstOrDefault(e => (string)e.Attribute("key") == "view");
            if (view != null)
            {
                Common(view, scene.Root, scene, objects, wired);
                Build(view, scene.Root, scene, objects, wired);
            }
            scene.Window = new NSWindow { Title = title ?? "" };
            scene.Root.OwnWindow = scene.Window;
            foreach (XElement outlet in Connections(vc, "outlet"))
            {
                NSObject target;
                objects.TryGetValue((string)outlet.Attribute("destination"), out target);
                string name = (string)outlet.Attribute("property");
                SetOutlet(scene.Controller, name, target);
                scene.Names[name] = target;
                NSObject shown = target is NSCell ? ((NSCell)target).Control : target;
                if (shown != null && (!scene.NameOf.ContainsKey(shown) || shown == target))
                {
                    scene.NameOf[shown] = name;
                }
            }
            foreach (var w in wired)
            {
                Wire(w.Key, w.Value, scene, objects);
            }
            scene.Controller.SetView(scene.Root);
            return scene;
        }

        private static IEnumerable<XElement> Connections(XElement e, string kind)
        {
            return e.Elements("connections").Elements(kind);
        }

        private static void SetOutlet(NSObject owner, string name, NSObject value)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, Members);
                if (p != null && p.GetCustomAttribute<OutletAttribute>() != null)
                {
                    if (value != null && !p.PropertyType.IsInstanceOfType(value))
                    {
                        Console.Error.WriteLine("storyboard: outlet " + name + " is " + p.PropertyType.Name + ", not " + value.GetType().Name);
                        return;
                    }
                    p.SetValue(owner, value);
                    return;
                }
            }
            // A missing outlet only writes a line to stderr in this stub, whereas AppKit raises
            // NSUnknownKeyException when a storyboard sets a key the owner does not have.
            Console.Error.WriteLine("storyboard: no outlet " + name + " on " + owner.GetType().Name);
        }

        private void Build(XElement parentElement, NSView parent, Scene scene, Dictionary<string, NSObject> objects, List<KeyValuePair<NSControl, XElement>> wired)
        {
            foreach (XElement e in parentElement.Elements())
            {
                // An element that Make does not know gives no view, and its whole subtree is
                // dropped with it. Controls nested inside such an element never exist in this
                // stub, although AppKit would build them.
                NSView v = e.Name == "subviews" ? null : Make(e, objects);
                if (e.Name == "subviews")
                {
                    Build(e, parent, scene, objects, wired);
                }
                else if (v != null)
                {
                    Common(e, v, scene, objects, wired);
                    parent.AddSubview(v);
                    if (v is NSTabView)
                    {
                        TabItems(e, (NSTabView)v, scene, objects, wired);
                    }
                    else
                    {
                        Build(e, v, scene, objects, wired);
                    }
                }
            }
        }

        private void TabItems(XElement e, NSTabView tabs, Scene scene, Dictionary<string, NSObject> objects, List<KeyValuePair<NSControl, XElement>> wired)
        {
            NSTabViewItem initial = null;
            foreach (XElement item in e.Elements("tabViewItems").Elements("tabViewItem"))
            {
                var tab = new NSTabViewItem { Label = (string)item.Attribute("label") ?? "", View = new NSView() };
                objects[(string)item.Attribute("id")] = tab;
                XElement view = item.Element("view");
                if (view != null)
                {
                    Common(view, tab.View, scene, objects, wired);
                    Build(view, tab.View, scene, objects, wired);
                }
                tabs.Items.Add(tab);
                if ((string)item.Attribute("id") == (string)e.Attribute("initialItem"))
                {
                    initial = tab;
                }
            }
            if (tabs.Items.Count > 0)
            {
                tabs.Select(initial ?? tabs.Items[0]);
            }
        }

        // The stand-in control for one storyboard element, with the state its cell element gives.
        private static NSView Make(XElement e, Dictionary<string, NSObject> objects)
        {
            XElement cell = e.Elements().FirstOrDefault(c => (string)c.Attribute("key") == "cell");
            switch (e.Name.LocalName)
            {
                case "view":
                case "customView":
                case "scrollView":
                case "clipView":
                    return new NSView();
                case "button":
                    var button = new NSButton();
                    string type = (string)cell?.Attribute("type");
                    button.SetButtonType(type == "radio" ? NSButtonType.Radio : type == "check" ? NSButtonType.Switch : NSButtonType.MomentaryPushIn);
                    button.Title = (string)cell?.Attribute("title") ?? "";
                    string state = (string)cell?.Attribute("state");
                    button.State = state == "on" ? NSCellStateValue.On : state == "mixed" ? NSCellStateValue.Mixed : NSCellStateValue.Off;
                    return button;
                case "popUpButton":
                    var popup = new NSPopUpButton();
                    var items = cell?.Descendants("menuItem").ToList() ?? new List<XElement>();
                    foreach (XElement item in items)
                    {
                        popup.AddItem((string)item.Attribute("title") ?? "");
                    }
                    int selected = items.FindIndex(i => (string)i.Attribute("id") == (string)cell.Attribute("selectedItem"));
                    popup.SelectItem(selected >= 0 ? selected : Math.Max(0, items.FindIndex(i => (string)i.Attribute("state") == "on")));
                    return popup;
                case "textField":
                case "secureTextField":
                case "comboBox":
                    NSTextField field = e.Name == "textField" ? new NSTextField() : e.Name == "comboBox" ? new NSComboBox() : new NSSecureTextField();
                    field.StringValue = (string)cell?.Attribute("title") ?? "";
                    field.Editable = (string)cell?.Attribute("editable") == "YES";
                    return field;
                case "progressIndicator":
                    return new NSProgressIndicator { DoubleValue = (double?)e.Attribute("doubleValue") ?? 0 };
                case "box":
                    return new NSBox { Title = (string)e.Attribute("title") ?? "" };
                case "tabView":
                    return new NSTabView();
                case "tableView":
                case "outlineView":
                    NSTableView table = e.Name == "tableView" ? new NSTableView() : new NSOutlineView();
                    foreach (XElement col in e.Elements("tableColumns").Elements("tableColumn"))
                    {
                        var column = new NSTableColumn { Title = (string)col.Element("tableHeaderCell")?.Attribute("title") ?? "" };
                        objects[(string)col.Attribute("id")] = column;
                        table.Columns.Add(column);
                    }
                    return table;
            }
            return null;
        }

        // What every element may carry that the host reads: id, hidden, tag, enabled, userLabel.
        private static void Common(XElement e, NSView v, Scene scene, Dictionary<string, NSObject> objects, List<KeyValuePair<NSControl, XElement>> wired)
        {
            objects[(string)e.Attribute("id") ?? Guid.NewGuid().ToString()] = v;
            v.Hidden = (string)e.Attribute("hidden") == "YES";
            var control = v as NSControl;
            if (control != null)
            {
                XElement cell = e.Elements().FirstOrDefault(c => (string)c.Attribute("key") == "cell");
                if (cell?.Attribute("id") != null)
                {
                    objects[(string)cell.Attribute("id")] = control.BaseCell;
                }
                control.Tag = (int?)e.Attribute("tag") ?? 0;
                control.Enabled = (string)e.Attribute("enabled") != "NO" && (string)cell?.Attribute("enabled") != "NO";
                wired.Add(new KeyValuePair<NSControl, XElement>(control, e));
            }
            string label = (string)e.Attribute("userLabel");
            if (label != null)
            {
                scene.Names[label] = v;
                scene.NameOf[v] = label;
            }
        }

        // Target-action and segue connections of one control.
        private void Wire(NSControl control, XElement e, Scene scene, Dictionary<string, NSObject> objects)
        {
            foreach (XElement action in Connections(e, "action"))
            {
                string selector = (string)action.Attribute("selector");
                NSObject target;
                objects.TryGetValue((string)action.Attribute("target") ?? "", out target);
                control.Selector = selector;
                control.ActionHandler = Bind(target, selector);
                if (control.ActionHandler == null)
                {
                    Console.Error.WriteLine("storyboard: no action " + selector + " on " + target?.GetType().Name);
                }
            }
            foreach (XElement segue in Connections(e, "segue"))
            {
                string identifier = (string)segue.Attribute("identifier");
                XElement destination = Element((string)segue.Attribute("destination"));
                control.ActionHandler = sender => Host.PerformSegue(scene, identifier, destination, sender);
            }
        }

        private static Action<NSObject> Bind(NSObject target, string selector)
        {
            for (Type t = target?.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(Members).FirstOrDefault(x => x.GetCustomAttribute<ActionAttribute>()?.Selector == selector && x.GetParameters().Length == 1);
                if (m != null)
                {
                    return sender => m.Invoke(target, new object[] { sender });
                }
            }
            if (selector == "dismissController:" && target is NSViewController)
            {
                return sender => ((NSViewController)target).DismissController(sender);
            }
            return null;
        }
    }
}
