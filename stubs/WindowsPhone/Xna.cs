// Stands in for the Windows Phone platform: the XNA parts ShutterTimer uses, sound effects (shown on the
// host's output, not heard) and the media library's camera roll (a folder beside the program).
using System;
using System.IO;
using System.Windows;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        /// <summary>
        /// Empty here; on the platform this call pumps XNA's framework events, which its sound
        /// playback needs.
        /// </summary>
        public static void Update()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped }

    public class SoundEffect : IDisposable
    {
        readonly string name;

        SoundEffect(string name)
        {
            this.name = name;
        }

        // Reads a PCM WAV: RIFF/WAVE with fmt and data chunks.
        public static SoundEffect FromStream(Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (new string(reader.ReadChars(4)) != "RIFF" || reader.ReadInt32() < 0 || new string(reader.ReadChars(4)) != "WAVE")
                throw new ArgumentException("Not a WAV stream");
            int bytesPerSecond = 0;
            while (true)
            {
                string chunk = new string(reader.ReadChars(4));
                int size = reader.ReadInt32();
                if (chunk == "data")
                {
                    if (bytesPerSecond == 0)
                        throw new ArgumentException("WAV data before its format");
                    double seconds = (double)size / bytesPerSecond;
                    return new SoundEffect(string.Format("{0} ({1:0.0} s)", (stream as ResourceStream)?.Name, seconds));
                }
                byte[] body = reader.ReadBytes(size + size % 2);
                if (chunk == "fmt ")
                    bytesPerSecond = BitConverter.ToInt32(body, 8);
            }
        }

        public bool Play()
        {
            Console.WriteLine("sound: " + name);
            return true;
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance(name);
        }

        public void Dispose()
        {
        }
    }

    public class SoundEffectInstance : IDisposable
    {
        readonly string name;

        internal SoundEffectInstance(string name)
        {
            this.name = name;
        }

        public bool IsLooped { get; set; }
        /// <summary>
        /// Play sets Playing and only Stop sets Stopped again, so a sound that would have ended
        /// stays Playing, unlike XNA, where the state turns Stopped when playback finishes.
        /// </summary>
        public SoundState State { get; private set; } = SoundState.Stopped;

        public void Play()
        {
            if (State == SoundState.Playing)
                return;
            State = SoundState.Playing;
            Console.WriteLine("sound: " + name + (IsLooped ? " looped, started" : ""));
        }

        public void Stop()
        {
            State = SoundState.Stopped;
            Console.WriteLine("sound: " + name + " stopped");
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        public static readonly string CameraRoll = Path.Combine(AppContext.BaseDirectory, "CameraRoll");

        public void SavePictureToCameraRoll(string name, Stream source)
        {
            Directory.CreateDirectory(CameraRoll);
            using (FileStream file = File.Create(Path.Combine(CameraRoll, name)))
                source.CopyTo(file);
            Console.WriteLine("camera roll: saved " + name);
        }
    }
}
