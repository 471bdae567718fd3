/*
 * Drives the main page through the phone host's text commands and checks the screen text and
 * console output they produce. Each test starts from the fresh launch that PhoneTest gives. Run
 * returns only what was printed during its own commands, while Phone.Screen() gives the screen as
 * it is now. Commands such as "wait 1.5" pump the dispatcher for that many real seconds, so the
 * countdown and timing checks play out in wall-clock time.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace ShutterTimer.Tests
{
    public class MainPageTests : PhoneTest
    {
        [Fact]
        public void LaunchShowsTheViewfinderAndAppBarWithTheCameraSetAndTheLicenceChecked()
        {
            string screen = Phone.Screen();
            Assert.Contains("== MainPage", screen);
            Assert.Contains("app bar: [设置 /Images/appbar.settings.png] [开始 /images/start.png] [停止/重置 /images/stop.png]", screen);
            // The stub camera starts at 640x480, so this line shows that the app has set the
            // resolution to 2592x1944, the largest of AvailableResolutions, and has left the flash
            // at the stub's default of Auto.
            Assert.Contains("camera: 2592x1944, flash Auto", screen);
            // LicenseInformation.Full stays false unless a test sets it, and PhoneTest.Dispose
            // sets it back, so a fresh launch always reports a trial.
            Assert.True(Phone.App.IsTrial);
        }

        [Fact]
        public void TimedSeriesTakesThePhotosAfterTheCountdownWithTheScreenLockOffMeanwhile()
        {
            // These settings give a 1-second delay and 2 repeats, and turn on the chkScreenLock
            // check box. The app bar buttons are tapped by their shown text.
            Run("tap 设置", "type txtTimer 1", "type txtRepeatSetting 2", "tap chkScreenLock", "tap 保存");
            Assert.Contains("idle detection: Disabled", Run("tap 开始"));
            // Within these 5 seconds the countdown, both beeps and both shots all happen, and the
            // screen is printed each time it changes.
            string shown = Run("wait 5");
            Assert.Contains("text: 时间剩余 1秒", shown);
            Assert.Contains("sound: beep.wav (0.1 s)", shown);
            // A 1-second delay plays the beep once, not looped. The next test shows a 3-second
            // delay looping it.
            Assert.DoesNotContain("looped", shown);
            Assert.Contains("sound: Shutter.wav (0.3 s)", shown);
            Assert.Contains("message: 已完成 2 照片拍摄", shown);
            Assert.Contains("idle detection: Enabled", Phone.Screen());
            // The files are sorted with an ordinal comparer because Directory.GetFiles gives no
            // fixed order.
            Assert.Equal(new[] { "1.jpg", "2.jpg" }, Directory.GetFiles(MediaLibrary.CameraRoll).Select(Path.GetFileName).Order(System.StringComparer.Ordinal));
            // Each photo is also kept in isolated storage, next to a thumbnail with the same name
            // plus "_th".
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.Equal(new[] { "1.jpg", "1_th.jpg", "2.jpg", "2_th.jpg" }, store.GetFileNames("*.jpg").Order(System.StringComparer.Ordinal));
        }

        [Fact]
        public void CountdownBeepLoopsInTheLastThreeSecondsOfALongerDelay()
        {
            Run("tap 设置", "type txtTimer 3", "tap 保存", "tap 开始");
            // At 1.5 s into a 3-second delay the looped beep has started. By 4 s in total it has
            // stopped and the photo is saved.
            Assert.Contains("sound: beep.wav (0.1 s) looped, started", Run("wait 1.5"));
            string shown = Run("wait 2.5");
            Assert.Contains("sound: beep.wav (0.1 s) stopped", shown);
            Assert.Contains("camera roll: saved 1.jpg", shown);
        }

        [Fact]
        public void PauseHoldsTheCountdownStartResumesItAndStopClearsIt()
        {
            // With the settings left unchanged, the screen shows 9 seconds left after 1.5 s.
            Assert.Contains("text: 时间剩余 9秒", Run("tap 开始", "wait 1.5"));
            // A second tap on start pauses the countdown, and the app bar button goes back to the
            // start icon. The remaining time stays at 9 through the 1.5-second wait.
            string paused = Run("tap 开始", "wait 1.5");
            Assert.Contains("text: 暂停", paused);
            Assert.Contains("[开始 /images/start.png]", paused);
            Assert.Contains("text: 时间剩余 9秒", Phone.Screen());
            Assert.Contains("text: 时间剩余 8秒", Run("tap 开始", "wait 1.5"));
            Run("tap 停止/重置");
            // Screen skips empty text blocks and collapsed elements, so stopping leaves no "text:"
            // line.
            Assert.DoesNotContain("text:", Phone.Screen());
            Assert.Contains("[开始 /images/start.png]", Phone.Screen());
            // Start, pause, stop, start, pause: after a reset, pausing still works, so the run
            // ends paused.
            Run("tap 开始", "tap 开始", "tap 停止/重置", "tap 开始", "tap 开始");
            Assert.Contains("text: 暂停", Phone.Screen());
        }

        [Fact]
        public void PauseAfterAPhotoOfASeriesHoldsItAndResumeTakesTheRest()
        {
            Run("tap 设置", "type txtTimer 2", "type txtRepeatSetting 2", "tap 保存", "tap 开始");
            // With a 2-second delay, the first photo has been saved by 3.5 s.
            Assert.Contains("camera roll: saved 1.jpg", Run("wait 3.5"));
            string paused = Run("tap 开始", "wait 3");
            Assert.Contains("text: 暂停", paused);
            // The pause lasts longer than the 2-second delay, yet no photo is saved while paused.
            Assert.DoesNotContain("saved", paused);
            string resumed = Run("tap 开始", "wait 3");
            Assert.Contains("camera roll: saved 2.jpg", resumed);
            Assert.Contains("message: 已完成 2 照片拍摄", resumed);
        }

        [Fact]
        public void ShutterKeyHalfPressFocusesAndShowsTheSeriesReleaseHidesItFullPressStarts()
        {
            // "camera: focus" is the console line printed by the stub's PhotoCamera.Focus.
            string half = Run("key half");
            Assert.Contains("camera: focus", half);
            Assert.Contains("text: 拍摄间隔 10秒", half);
            Assert.Contains("text: 拍摄 1", half);
            Run("key release");
            Assert.DoesNotContain("text:", Phone.Screen());
            Run("key full");
            // A full press starts the series, which the app bar shows by turning the start button
            // into the pause button.
            Assert.Contains("[暂停 /images/pause.png]", Phone.Screen());
        }

        [Fact]
        public void ViewfinderFollowsTheOrientation()
        {
            // In landscape the viewfinder is 640x480 with no rotation. In portrait the width and
            // height swap and the video brush turns by 90 degrees.
            Assert.Contains("viewfinder: 640x480 rotation 0", Run("rotate LandscapeLeft"));
            Assert.Contains("viewfinder: 480x640 rotation 90", Run("rotate Portrait"));
        }
    }
}
