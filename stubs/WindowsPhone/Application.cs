// Stands in for the Windows Phone platform: Silverlight's Application, Deployment, MessageBox and resource streams.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Devices;
using System.IO.IsolatedStorage;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            // A new app start: nothing of an earlier run stays in memory.
            Current = this;
            Dispatcher.Current.Reset();
            CameraButtons.Reset();
            IsolatedStorageSettings.Reset();
        }

        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        /// <summary>
        /// Nothing in this stub raises this event, while the platform raises it for exceptions the
        /// app does not catch.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static StreamResourceInfo GetResourceStream(Uri uri)
        {
            Stream stream = Resource(uri.OriginalString);
            if (stream == null)
                return null;
            var copy = new ResourceStream { Name = Path.GetFileName(uri.OriginalString) };
            stream.CopyTo(copy);
            copy.Position = 0;
            return new StreamResourceInfo(copy);
        }

        public static void LoadComponent(object component, Uri uri)
        {
            string path = uri.OriginalString.Substring(uri.OriginalString.IndexOf(";component/") + 11);
            using (Stream stream = Resource(path))
                XamlLoader.Load(component, XDocument.Load(stream).Root);
        }

        // The app's resources, as the phone finds them: path from the app's root, any case.
        internal static Stream Resource(string path)
        {
            Assembly app = Current.GetType().Assembly;
            string name = app.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, path.TrimStart('/'), StringComparison.OrdinalIgnoreCase));
            return name == null ? null : app.GetManifestResourceStream(name);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }

    public static class MessageBox
    {
        /// <summary>
        /// Writes the text to the console and returns at once, where the platform shows a modal
        /// dialog and returns the user's choice as a MessageBoxResult.
        /// </summary>
        public static void Show(string text)
        {
            Console.WriteLine("message: " + text);
        }
    }

    internal class ResourceStream : MemoryStream
    {
        internal string Name;
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}
