/*
 * These tests exercise trial licensing through the harness. LicenseInformation.Full is settable,
 * MediaLibrary.CameraRoll is a directory whose files count the saved photos, and
 * AppSettings.TrialCount holds the stored shot allowance. One test uses up the trial's three shots
 * and checks that later starts are refused. The other checks that the licence is read again on
 * activation and at restart.
 */
using System.IO;
using Microsoft.Phone.Marketplace;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace ShutterTimer.Tests
{
    public class TrialTests : PhoneTest
    {
        [Fact]
        public void TrialEndsAfterItsShotsAndThenRefusesEveryStart()
        {
            // The trial starts with 3 shots left, and four repeats at a 1 second delay ask for
            // more than that.
            Assert.Contains("text: 你有 3 次可拍摄次数剩余", Run("tap 设置", "type txtTimer 1", "type txtRepeatSetting 4", "tap 保存", "tap 设置"));
            Assert.Contains("store: the Marketplace page of this app opened", Run("tap PurchaseButton"));
            // The series stops at three photos, shows the expiry message and switches to the About
            // pivot with 0 shots left.
            string series = Run("tap 保存", "tap 开始", "wait 8");
            Assert.Contains("message: 您的试用版期限已满,请购买应用程序.", series);
            Assert.Equal(3, Directory.GetFiles(MediaLibrary.CameraRoll).Length);
            string about = Phone.Screen();
            Assert.Contains("pivot selected: 关于", about);
            Assert.Contains("text: 你有 0 次可拍摄次数剩余", about);
            string refused = Run("back", "tap 开始");
            Assert.Contains("message: 您的试用版期限已满,请购买完全版.", refused);
            Assert.Contains("pivot selected: 关于", Phone.Screen());
            // The "key full" command is refused with the same message as the start button.
            Assert.Contains("message: 您的试用版期限已满,请购买完全版.", Run("back", "key full"));
            // Reactivating keeps the trial state because Full is still false.
            Run("deactivate", "activate");
            Assert.True(Phone.App.IsTrial);
        }

        [Fact]
        public void LicenceIsReadOnActivationAndAtLaunchAndAFullOneUsesNoShots()
        {
            LicenseInformation.Full = true;
            Run("deactivate", "activate");
            Assert.False(Phone.App.IsTrial);
            Run("tap 设置", "type txtTimer 1", "tap 保存", "tap 开始", "wait 1.5");
            // With a full licence the stored count stays at 3 even after a shot, and settings no
            // longer shows the shots-remaining text.
            Assert.Equal(3, new AppSettings().TrialCount);
            Assert.DoesNotContain("你有", Run("tap 设置"));
            LicenseInformation.Full = false;
            // Restart reads the licence again at launch, so clearing Full returns the app to
            // trial.
            Restart();
            Assert.True(Phone.App.IsTrial);
        }
    }
}
