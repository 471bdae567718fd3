/*
 * Builds the settings page, loads each control from the saved AppSettings values, and writes them
 * back when the save button on the application bar is pressed. The resolution choices come from
 * MainPage.settingsSize and are turned into radio buttons at run time. Choosing a resolution
 * stores it at once, while the timer and repeat values are stored only if both pass the numeric
 * check. In trial mode the page also shows the number of shots left and can open on the About
 * pivot item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace ShutterTimer
{
    public partial class Settings : PhoneApplicationPage
    {
        /// <summary>
        /// Wraps the app-wide isolated storage settings, so values written here are the same ones
        /// other pages read.
        /// </summary>
        AppSettings settings = new AppSettings();

        public Settings()
        {
            InitializeComponent();

            ApplicationBar = new ApplicationBar();
            this.ApplicationBar.IsMenuEnabled = true;
            this.ApplicationBar.IsVisible = true;
            this.ApplicationBar.Opacity = 1.0;

            //インジケータ初期化
            txtTimer.Text = settings.TimerSetting;
            txtRepeatSetting.Text = settings.RepeatSetting;

            // The save button is the only way the page writes the timer and repeat values back.
            ApplicationBarIconButton appButton = new ApplicationBarIconButton(new Uri("/Images/save.png", UriKind.Relative));

            appButton.Text = "保存";
            appButton.Click += new EventHandler(btnDone_Click);

            //アプリケーションにアイコンを追加
            ApplicationBar.Buttons.Add(appButton);
            // This runs before the flash and check box values are loaded; a failure inside it is
            // swallowed there, so the rest of the constructor still runs.
            createResolutionButtons();

            setFlashSetting();
            chkCountDown.IsChecked = settings.CheckBoxCountDown;
            chkShutter.IsChecked = settings.CheckBoxShutter;
            chkScreenLock.IsChecked = settings.CheckBoxDisableLock;
        }

        private void txtTimer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!doValueValidation(txtTimer.Text, "定时器数值"))
            {
                MessageBox.Show("定时器的数值只能是个整数并且是个介于 1 到 86400 之间的数字.");
            }
        }

        /// <summary>
        /// Accepts only whole numbers from 1 to 846000. Each failure shows its own message box
        /// naming displayName before returning false, so callers can just stop.
        /// </summary>
        private bool doValueValidation(string inputText, string displayName)
        {
            long result;
            bool valueParsed = long.TryParse(inputText, out result);
            if (!valueParsed)
            {
                MessageBox.Show(string.Format("{0} 不是一个有效的数值,请重试.", displayName));
                return false;
            }

            if (result < 1 || result > 846000)
            {
                MessageBox.Show(string.Format("{0} 必须介于 1 和 846000 之间.", displayName));
                return false;
            }

            return true;
        }

        private void txtRepeatSetting_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!doValueValidation(txtRepeatSetting.Text, "重复次数值"))
            {
                MessageBox.Show("重复次数值只能为一个整数并且是个介于1 和 86400之间的数字.");
            }
        }

        /// <summary>
        /// A stored value other than the three known strings leaves every flash radio button
        /// unchecked.
        /// </summary>
        private void setFlashSetting()
        {
            string flashSetting = settings.FlashSetting;

            switch (flashSetting)
            {
                case "Auto":
                    rdFlashAuto.IsChecked = true;
                    break;

                case "Always":
                    rdFlashAlways.IsChecked = true;
                    break;

                case "Disable":
                    rdFlashDisable.IsChecked = true;
                    break;
            }

        }

        private bool checkBeforeSave()
        {
            if (!doValueValidation(txtRepeatSetting.Text, "重复次数值"))
            {
                return false;
            }
            if (!doValueValidation(txtTimer.Text, "定时器时间值"))
            {
                return false;
            }

            return true;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The trial flag comes from App, which refreshes it from the license on launch and on
            // activation.
            if ((Application.Current as App).IsTrial)
            {
                TrialPanel.Visibility = Visibility.Visible;

                txtRemaing.Text = string.Format("你有 {0} 次可拍摄次数剩余", settings.TrialCount);

                try
                {
                    // If no "parameter" query key is present, the lookup throws and the catch
                    // below skips the pivot change. Only trial users are sent to the About item
                    // this way.
                    string param = NavigationContext.QueryString["parameter"];
                    if (param.Equals("AboutItem"))
                    {
                        PivotSettings.SelectedItem = AboutItem;
                    }
                }
                catch (Exception)
                {
                    //ignore
                }

            }
            else
            {
                TrialPanel.Visibility = Visibility.Collapsed;
            }

        }

        private void btnDone_Click(object sender, EventArgs e)
        {
            // Each setting setter saves storage on its own, so the check boxes and flash choice
            // are kept even when the number check below fails and the page stays open.
            settings.CheckBoxCountDown = (bool)chkCountDown.IsChecked;
            settings.CheckBoxShutter = (bool)chkShutter.IsChecked;

            if (rdFlashAlways.IsChecked == true)
            {
                settings.FlashSetting = "Always";
            }
            else if (rdFlashDisable.IsChecked == true)
            {
                settings.FlashSetting = "Disable";
            }
            else
            {
                settings.FlashSetting = "Auto";
            }

            settings.CheckBoxDisableLock = (bool)chkScreenLock.IsChecked;

            // Because of the short-circuit, an invalid timer stops the repeat value from being
            // checked, so only one error message is shown.
            if (doValueValidation(txtTimer.Text, "定时延迟值") && doValueValidation(txtRepeatSetting.Text, "重复次数"))
            {
                settings.TimerSetting = txtTimer.Text;
                settings.RepeatSetting = txtRepeatSetting.Text;
                // Leaves the page only after both numbers are stored; on invalid input the user
                // stays here to correct them.
                NavigationService.GoBack();
            }

        }

        private void createResolutionButtons()
        {
            try
            {
                IEnumerable<Size> sizes = MainPage.settingsSize;
                //create the radioButton in the theme loop
                for (int i = 0; i < sizes.Count(); i++)
                {
                    RowDefinition wPaneRow = new RowDefinition();
                    ColumnDefinition wPaneCol = new ColumnDefinition() { Width = GridLength.Auto };
                    wPaneRow.Height = GridLength.Auto;
                    grdRes.ColumnDefinitions.Add(wPaneCol);
                    grdRes.RowDefinitions.Add(wPaneRow);

                    Size thisSize = sizes.ElementAt(i);


                    RadioButton theButt = new RadioButton();
                    // Megapixels are width times height over one million, shown to one decimal:
                    // 3264 x 2448 gives 7990272, so the label is "8.0M(3264 x 2448)".
                    string Mpixels = string.Format("{0:0.0}", (thisSize.Width * thisSize.Height) / 1000000);
                    theButt.Content = string.Format("{2}M({0} x {1})", thisSize.Width, thisSize.Height, Mpixels);

                    theButt.GroupName = "Resolution";
                    theButt.Checked += new RoutedEventHandler(rdRes_Checked);

                    theButt.HorizontalAlignment = HorizontalAlignment.Left;
                    theButt.VerticalAlignment = VerticalAlignment.Top;
                    string resolutionSetting = settings.ResSetting;

                    if (resolutionSetting.Length > 0)
                    {
                        // Reads back a label in the same format: splitting "8.0M(3264 x 2448)" on
                        // 'M' gives "(3264 x 2448)", splitting that on 'x' gives "(3264 " and "
                        // 2448)", and removing the parentheses leaves two numbers that
                        // double.Parse accepts with their spaces.
                        string[] splitResolutionSetting = resolutionSetting.Split('M');
                        string[] splitResString = splitResolutionSetting[1].Split('x');

                        Size resSetting = new Size();
                        resSetting.Width = double.Parse(splitResString[0].Replace("(", string.Empty));
                        resSetting.Height = double.Parse(splitResString[1].Replace(")", string.Empty));
                        if (resSetting.Width == thisSize.Width && resSetting.Height == thisSize.Height)
                        {
                            theButt.IsChecked = true;
                        }
                    }
                    else if (i == sizes.Count() - 1)
                    {
                        theButt.IsChecked = true;
                    }

                    grdRes.Children.Add(theButt);
                    //Set the position of the radio button.
                    Grid.SetColumn(theButt, 0);
                    Grid.SetRow(theButt, i);


                }
            }
            catch
            {
                // if the page times out on load, or just won't load up, let's not crash and just keep going
            }
        }

        void rdRes_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rd = (RadioButton)sender;
            // The button's label text is stored as the resolution, which is the format the parsing
            // in createResolutionButtons expects.
            settings.ResSetting = rd.Content.ToString();
            rd = null;
        }

        private void chkScreenLock_Checked(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("警告:禁止屏幕锁定将会加剧电量的使用!");
        }

        private void PurchaseButtonClick(object sender, RoutedEventArgs e)
        {
            // No content identifier is set, so the task opens the store page of this app.
            MarketplaceDetailTask marketPlaceDetails = new MarketplaceDetailTask();
            marketPlaceDetails.Show();
        }
    }
}
