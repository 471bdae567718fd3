// Stands in for the Windows Phone platform: page navigation (PhoneApplicationFrame, PhoneApplicationPage,
// NavigationService) and the Pivot control.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, object content)
        {
            Uri = uri;
            Content = content;
        }

        public Uri Uri { get; }
        public object Content { get; }
    }

    /// <summary>
    /// Carries no Cancel, so a page's OnNavigatingFrom cannot stop a navigation here, unlike the
    /// platform's args, whose Cancel does.
    /// </summary>
    public class NavigatingCancelEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        /// <summary>
        /// Navigation here is finished before this returns, with the new page already shown and its
        /// events raised; on the platform Navigate only starts it and those events come later.
        /// </summary>
        public bool Navigate(Uri uri)
        {
            return frame.Navigate(uri);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        PhoneApplicationPage Page
        {
            get { return Content as PhoneApplicationPage; }
        }

        // Shows the page whose XAML is at the uri's path, with the uri's query in its NavigationContext.
        public bool Navigate(Uri uri)
        {
            string[] parts = uri.OriginalString.Split('?');
            Stream xaml = Application.Resource(parts[0]);
            if (xaml == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri));
                return false;
            }
            string className;
            using (xaml)
                className = (string)XDocument.Load(xaml).Root.Attribute(XamlLoader.X + "Class");
            PhoneApplicationPage old = Page;
            old?.OnNavigatingFrom(new NavigatingCancelEventArgs());
            var page = (PhoneApplicationPage)Activator.CreateInstance(Application.Current.GetType().Assembly.GetType(className));
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext();
            if (parts.Length > 1)
                foreach (string[] pair in parts[1].Split('&').Select(p => p.Split('=')))
                    page.NavigationContext.QueryString[Uri.UnescapeDataString(pair[0])] = Uri.UnescapeDataString(pair.Length > 1 ? pair[1] : "");
            page.Uri = uri;
            if (old != null)
            {
                old.OnNavigatedFrom(new NavigationEventArgs(uri, page));
                backStack.Push(old);
            }
            Show(page);
            return true;
        }

        public void GoBack()
        {
            PhoneApplicationPage page = backStack.Pop();
            Leave(page);
            Show(page);
        }

        // The app leaves the screen (deactivated) with the page shown; Return brings that page back.
        public void Leave(PhoneApplicationPage next = null)
        {
            Page.OnNavigatingFrom(new NavigatingCancelEventArgs());
            Page.OnNavigatedFrom(new NavigationEventArgs(next?.Uri, next));
        }

        public void Return()
        {
            Show(Page);
        }

        void Show(PhoneApplicationPage page)
        {
            Content = page;
            Navigated?.Invoke(this, new NavigationEventArgs(page.Uri, page));
            page.OnNavigatedTo(new NavigationEventArgs(page.Uri, page));
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        PageOrientation orientation = PageOrientation.Portrait;

        internal Uri Uri;

        public ApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        public PageOrientation Orientation
        {
            get { return orientation; }
            set
            {
                if (value == orientation)
                    return;
                orientation = value;
                OnOrientationChanged(new OrientationChangedEventArgs(value));
            }
        }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
        }
    }

    public class Pivot : ItemsControl
    {
        object selectedItem;

        public object SelectedItem
        {
            get { return selectedItem ?? Items.FirstOrDefault(); }
            set { selectedItem = value; }
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}
