/*
 * Scripted taps, typed text, back presses and restarts drive the settings page through the
 * PhoneTest harness, and each test checks the rendered screen text. Together the tests show that
 * saving applies the resolution and flash to the camera and persists the values across a restart,
 * while an invalid delay or a back press leaves the stored values unchanged. Tests 1 and 4 assume
 * the defaults are in place when they start.
 */
using Xunit;

namespace ShutterTimer.Tests
{
    public class SettingsTests : PhoneTest
    {
        [Fact]
        public void SettingsShowTheSavedValuesAndSaveAppliesThemToTheCamera()
        {
            // The first screen dump holds the defaults: a delay of 10, one repeat, 5.0M resolution
            // and auto flash.
            string shown = Run("tap 设置");
            Assert.Contains("textbox txtTimer: 10\n", shown);
            Assert.Contains("textbox txtRepeatSetting: 1\n", shown);
            Assert.Contains("[ ] chkScreenLock", shown);
            Assert.Contains("( ) 0.3M(640 x 480)", shown);
            Assert.Contains("(o) 5.0M(2592 x 1944)", shown);
            Assert.Contains("(o) rdFlashAuto 自动", shown);
            Assert.Contains("[x] chkCountDown", shown);
            Assert.Contains("[x] chkShutter", shown);
            Assert.Contains("text: 设置定时延迟和重复次数", shown);
            // Ticking the screen-lock checkbox shows the battery warning at once, before any save.
            Assert.Contains("message: 警告:禁止屏幕锁定将会加剧电量的使用!", Run("tap chkScreenLock"));
            // The resolution options form one radio group, so picking 0.3M clears the 5.0M choice.
            Assert.Contains("( ) 5.0M(2592 x 1944)", Run("tap 0.3M(640 x 480)"));
            string saved = Run("tap rdFlashAlways", "tap 保存");
            Assert.Contains("== MainPage", saved);
            // Saving returns to the main page and pushes the chosen resolution and flash mode into
            // the camera. Here the always-flash option shows as "On".
            Assert.Contains("camera: 640x480, flash On", saved);
        }

        [Fact]
        public void SavedSettingsAreReadBackOnTheNextStart()
        {
            Run("tap 设置", "type txtTimer 5", "type txtRepeatSetting 3", "tap chkScreenLock", "tap rdFlashDisable", "tap chkShutter", "tap 1.2M(1280 x 960)", "tap 保存");
            // Restart reloads the persisted settings, so the camera line shows that the saved
            // 1280x960 and disabled flash were read at launch.
            Restart();
            Assert.Contains("camera: 1280x960, flash Off", Phone.Screen());
            string shown = Run("tap 设置");
            Assert.Contains("textbox txtTimer: 5\n", shown);
            Assert.Contains("textbox txtRepeatSetting: 3\n", shown);
            // The warning appears again when the stored screen-lock flag is loaded into the
            // checkbox, not only on a tap.
            Assert.Contains("message: 警告", shown);
            Assert.Contains("[x] chkScreenLock", shown);
            Assert.Contains("(o) rdFlashDisable", shown);
            Assert.Contains("[ ] chkShutter", shown);
            Assert.Contains("[x] chkCountDown", shown);
            Assert.Contains("(o) 1.2M(1280 x 960)", shown);
        }

        [Fact]
        public void InvalidDelayIsRefusedOnLeavingTheFieldAndOnSave()
        {
            // Leaving the field after typing "abc" gives two messages: one says the value is not a
            // valid number, the other gives the allowed integer range.
            string typed = Run("tap 设置", "type txtTimer abc");
            Assert.Contains("message: 定时器数值 不是一个有效的数值,请重试.", typed);
            Assert.Contains("message: 定时器的数值只能是个整数并且是个介于 1 到 86400 之间的数字.", typed);
            // Zero parses but fails the range check on save, so the page stays on Settings and
            // nothing is written, as the restart's default 10 confirms.
            string saved = Run("type txtTimer 0", "tap 保存");
            Assert.Contains("message: 定时延迟值 必须介于 1 和 846000 之间.", saved);
            Assert.Contains("== Settings", Phone.Screen());
            Restart();
            Assert.Contains("textbox txtTimer: 10\n", Run("tap 设置"));
        }

        [Fact]
        public void BackLeavesSettingsWithoutSaving()
        {
            // Back discards the typed 7, because only Save persists values.
            Assert.Contains("== MainPage", Run("tap 设置", "type txtTimer 7", "back"));
            Assert.Contains("textbox txtTimer: 10\n", Run("tap 设置"));
        }
    }
}
