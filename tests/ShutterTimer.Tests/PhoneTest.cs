using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Marketplace;
using Microsoft.Xna.Framework.Media;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShutterTimer.Tests
{
    // Each test starts the app afresh on a clean phone (isolated store, camera roll) and drives it as the host does.
    public abstract class PhoneTest : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        protected Phone Phone = new Phone();

        protected PhoneTest()
        {
            // Console output, the isolated store, the camera roll and the static licence flag are
            // shared by the whole process, so the tests run one at a time.
            Console.SetOut(TextWriter.Synchronized(output));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                store.Remove();
            if (Directory.Exists(MediaLibrary.CameraRoll))
                Directory.Delete(MediaLibrary.CameraRoll, true);
            Phone.Start();
        }

        // What the phone printed while it ran the commands.
        protected string Run(params string[] commands)
        {
            // Only what was printed after this offset belongs to these commands.
            int start = output.ToString().Length;
            foreach (string command in commands)
                Phone.Run(command);
            return output.ToString().Substring(start);
        }

        protected void Restart()
        {
            // Closing and launching again on the same store checks what the app saved.
            Phone.Run("quit");
            Phone = new Phone();
            Phone.Start();
        }

        public void Dispose()
        {
            Phone.Run("quit");
            // The licence flag is static, so it is reset here so that the next test starts as a
            // trial.
            LicenseInformation.Full = false;
        }
    }
}
