// Stands in for the Windows Phone platform: the app's lifetime service, the application bar,
// the Marketplace task and licence (the store: answers trial, unpaid), and Microsoft.Phone.Info.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }
    public enum ApplicationBarMode { Default, Minimized }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    // The phone raises the lifetime events: here the phone host calls Launch, Deactivate, Activate and Close.
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public void Launch()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        public void Activate()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        public void Deactivate()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        public void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public class ApplicationBar
    {
        public ApplicationBarMode Mode { get; set; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public double Opacity { get; set; }
        public IList Buttons { get; } = new List<ApplicationBarIconButton>();
    }

    public class ApplicationBarIconButton
    {
        public ApplicationBarIconButton()
        {
        }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        string text;

        public Uri IconUri { get; set; }

        public string Text
        {
            get { return text; }
            set { text = value; FirstText ??= value; }
        }

        // The text the button first showed: the host taps the button by it too, as a user taps the same place.
        public string FirstText { get; private set; }

        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        // A disabled button ignores taps.
        public void Tap()
        {
            if (IsEnabled)
                Click?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class MarketplaceDetailTask
    {
        public void Show()
        {
            Console.WriteLine("store: the Marketplace page of this app opened (nothing is bought here)");
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // Trial, unpaid. Only a test's own call may set this: nothing in the host or the app can.
        internal static bool Full;

        public bool IsTrial()
        {
            return !Full;
        }
    }
}

namespace Microsoft.Phone.Info
{
    public class DeviceStatus
    {
    }
}
