// Stand-in for the macOS host's Foundation namespace (Xamarin.Mac / .NET for macOS names), written from
// the app's calls; the main-thread queue is run by the host loop in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppKit;

namespace Foundation
{
    public class NSObject : IDisposable
    {
        public NSObject()
        {
        }

        /// <summary>
        /// The handle is ignored in this stub, unlike Xamarin.Mac, where this constructor binds the
        /// object to that native instance.
        /// </summary>
        public NSObject(IntPtr handle)
        {
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            Host.Post(action);
        }

        /// <summary>
        /// Empty in this stub; the real Dispose releases the native object reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class NSNotification : NSObject
    {
    }

    public class NSUrl : NSObject
    {
        internal NSUrl(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class NSIndexSet : NSObject, IEnumerable<nuint>
    {
        private readonly nuint[] indexes;

        internal NSIndexSet(IEnumerable<nuint> values)
        {
            indexes = values.Distinct().OrderBy(i => i).ToArray();
        }

        public nuint Count
        {
            get { return (nuint)indexes.Length; }
        }

        public IEnumerator<nuint> GetEnumerator()
        {
            return ((IEnumerable<nuint>)indexes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutletAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : Attribute
    {
        public ActionAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; set; }
    }
}
