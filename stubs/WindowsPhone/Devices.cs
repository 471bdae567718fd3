// Stands in for the Windows Phone platform: the phone's camera and shutter key (Microsoft.Devices).
// The primary camera takes blank placeholder photos; the phone host presses the shutter key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

namespace Microsoft.Devices
{
    public enum CameraType { Primary, FrontFacing }
    public enum FlashMode { On = 1, Off = 2, Auto = 3, RedEyeReduction = 4 }

    public class CameraOperationCompletedEventArgs : EventArgs
    {
    }

    public class ContentReadyEventArgs : EventArgs
    {
        public ContentReadyEventArgs(Stream imageStream)
        {
            ImageStream = imageStream;
        }

        public Stream ImageStream { get; }
    }

    public class Camera : IDisposable
    {
        // The camera in use, which the phone host shows; none while no page holds one.
        public static PhotoCamera Active { get; protected set; }

        public static bool IsCameraTypeSupported(CameraType type)
        {
            return type == CameraType.Primary;
        }

        public IEnumerable<Size> AvailableResolutions { get; } = new[]
        {
            new Size(640, 480), new Size(1280, 960), new Size(1600, 1200), new Size(2048, 1536), new Size(2592, 1944)
        };

        // A new camera starts at the device's own settings until the app sets its own.
        public Size Resolution { get; set; } = new Size(640, 480);

        public event EventHandler<CameraOperationCompletedEventArgs> Initialized;

        // Shown in a VideoBrush: the camera is ready once the UI loop runs.
        internal void Start()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => Initialized?.Invoke(this, new CameraOperationCompletedEventArgs()));
        }

        public void Dispose()
        {
            if (Active == this)
                Active = null;
        }
    }

    public class PhotoCamera : Camera
    {
        public PhotoCamera(CameraType type)
        {
            Active = this;
        }

        public FlashMode FlashMode { get; set; } = FlashMode.Auto;

        public event EventHandler CaptureStarted;
        public event EventHandler<ContentReadyEventArgs> CaptureImageAvailable;
        public event EventHandler<ContentReadyEventArgs> CaptureThumbnailAvailable;
        public event EventHandler<CameraOperationCompletedEventArgs> CaptureCompleted;

        public void Focus()
        {
            Console.WriteLine("camera: focus");
        }

        // As the device does: returns at once, and the capture's events come on another thread.
        public void CaptureImage()
        {
            new Thread(() =>
            {
                CaptureStarted?.Invoke(this, EventArgs.Empty);
                CaptureImageAvailable?.Invoke(this, new ContentReadyEventArgs(new MemoryStream(PlaceholderJpeg)));
                CaptureThumbnailAvailable?.Invoke(this, new ContentReadyEventArgs(new MemoryStream(PlaceholderJpeg)));
                CaptureCompleted?.Invoke(this, new CameraOperationCompletedEventArgs());
            }).Start();
        }

        static readonly byte[] PlaceholderJpeg = ReadPlaceholder();

        static byte[] ReadPlaceholder()
        {
            var jpeg = new MemoryStream();
            using (Stream resource = typeof(PhotoCamera).Assembly.GetManifestResourceStream("placeholder.jpg"))
                resource.CopyTo(jpeg);
            return jpeg.ToArray();
        }
    }

    public static class CameraButtons
    {
        public static event EventHandler ShutterKeyHalfPressed;
        public static event EventHandler ShutterKeyPressed;
        public static event EventHandler ShutterKeyReleased;

        public static void HalfPress()
        {
            ShutterKeyHalfPressed?.Invoke(null, EventArgs.Empty);
        }

        public static void FullPress()
        {
            ShutterKeyPressed?.Invoke(null, EventArgs.Empty);
        }

        public static void Release()
        {
            ShutterKeyReleased?.Invoke(null, EventArgs.Empty);
        }

        internal static void Reset()
        {
            ShutterKeyHalfPressed = null;
            ShutterKeyPressed = null;
            ShutterKeyReleased = null;
        }
    }
}
