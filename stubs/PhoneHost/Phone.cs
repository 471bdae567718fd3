// The phone host: stands in for the phone that runs ShutterTimer. It launches the app, passes on what the
// user does (one command a line) and shows the app's screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ShutterTimer;

namespace PhoneHost
{
    public class Phone
    {
        public App App { get; private set; }

        PhoneApplicationFrame Frame
        {
            get { return App.RootFrame; }
        }

        PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)Frame.Content; }
        }

        public void Start()
        {
            App = new App();
            PhoneApplicationService.Current.Launch();
            Frame.Navigate(new Uri("/ShutterTimer/MainPage.xaml", UriKind.Relative));
            RunQueued();
            Console.Write(Screen());
        }

        // Runs one command on the UI thread (the caller's) and shows the screen; false once the app has closed.
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            string name = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "tap":
                    string shownText = line.Trim().Substring(3).Trim();
                    if (!Tap(shownText))
                        return Unknown("nothing to tap named " + shownText);
                    break;
                case "type":
                    TextBox box = Visible(Page).OfType<TextBox>().FirstOrDefault(t => t.Name == name);
                    if (box == null)
                        return Unknown("no text box named " + name);
                    box.Text = words.Length > 2 ? words[2] : "";
                    // This raises LostFocus as soon as the text is set; a real Silverlight text
                    // box raises it only when focus moves elsewhere.
                    box.LoseFocus();
                    break;
                case "key" when name == "half":
                    CameraButtons.HalfPress();
                    break;
                case "key" when name == "full":
                    CameraButtons.FullPress();
                    break;
                case "key" when name == "release":
                    CameraButtons.Release();
                    break;
                case "rotate" when Enum.TryParse(name, out PageOrientation orientation):
                    Page.Orientation = orientation;
                    break;
                case "back" when Frame.CanGoBack:
                    Frame.GoBack();
                    break;
                case "back":
                case "quit":
                    PhoneApplicationService.Current.Close();
                    Console.WriteLine("app closed");
                    return false;
                case "deactivate":
                    Frame.Leave();
                    PhoneApplicationService.Current.Deactivate();
                    Console.WriteLine("app deactivated");
                    return true;
                case "activate":
                    PhoneApplicationService.Current.Activate();
                    Frame.Return();
                    break;
                case "wait" when double.TryParse(name, out double seconds):
                    string shown = null;
                    Deployment.Current.Dispatcher.Run(() =>
                    {
                        string now = Screen();
                        if (now != shown)
                            Console.Write(shown = now);
                        return false;
                    }, TimeSpan.FromSeconds(seconds));
                    return true;
                default:
                    return Unknown("unknown command: " + line);
            }
            RunQueued();
            Console.Write(Screen());
            return true;
        }

        // The work the command queued on the UI thread (such as a camera getting ready) is done before the screen shows.
        static void RunQueued()
        {
            Deployment.Current.Dispatcher.Run(() => true, TimeSpan.Zero);
        }

        static bool Unknown(string text)
        {
            Console.WriteLine(text);
            return true;
        }

        // An element's x:Name, or the shown text of an app bar button (or the text it first showed), a radio button or a check box.
        bool Tap(string name)
        {
            object target = Visible(Page).FirstOrDefault(o => o is FrameworkElement e && e.Name == name || o is ToggleButton t && t.Content as string == name)
                ?? Page.ApplicationBar?.Buttons.Cast<ApplicationBarIconButton>().FirstOrDefault(b => b.Text == name || b.FirstText == name);
            switch (target)
            {
                case Button button:
                    button.Tap();
                    return true;
                case ToggleButton toggle:
                    toggle.Tap();
                    return true;
                case ApplicationBarIconButton barButton:
                    barButton.Tap();
                    return true;
                default:
                    return false;
            }
        }

        public string Screen()
        {
            var screen = new StringBuilder("== " + Page.GetType().Name + "\n");
            foreach (object o in Visible(Page))
            {
                switch (o)
                {
                    case TextBlock text when text.Text != "":
                        screen.AppendLine("text: " + text.Text);
                        break;
                    case TextBox box:
                        screen.AppendLine("textbox " + box.Name + ": " + box.Text);
                        break;
                    case CheckBox check:
                        screen.AppendLine((check.IsChecked == true ? "[x] " : "[ ] ") + check.Name + " " + check.Content);
                        break;
                    case RadioButton radio:
                        screen.AppendLine((radio.IsChecked == true ? "(o) " : "( ) ") + (radio.Name + " " + radio.Content).Trim());
                        break;
                    case Button button:
                        screen.AppendLine("button " + button.Name + ": " + button.Content);
                        break;
                    case Pivot pivot:
                        screen.AppendLine("pivot selected: " + ((PivotItem)pivot.SelectedItem).Header);
                        break;
                    case PivotItem item:
                        screen.AppendLine("-- " + item.Header);
                        break;
                    case Canvas canvas when canvas.Background is VideoBrush brush:
                        screen.AppendLine("viewfinder: " + canvas.Width + "x" + canvas.Height + " rotation " + (brush.RelativeTransform as CompositeTransform)?.Rotation);
                        break;
                }
            }
            if (Page.ApplicationBar != null)
                screen.AppendLine("app bar: " + string.Join(" ", Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>()
                    .Select(b => "[" + b.Text + " " + b.IconUri + (b.IsEnabled ? "" : " disabled") + "]")));
            PhotoCamera camera = Camera.Active;
            screen.AppendLine(camera == null ? "camera: off" : "camera: " + camera.Resolution.Width + "x" + camera.Resolution.Height + ", flash " + camera.FlashMode);
            screen.AppendLine("idle detection: " + PhoneApplicationService.Current.UserIdleDetectionMode);
            return screen.ToString();
        }

        static IEnumerable<object> Visible(object o)
        {
            if (o is UIElement element && element.Visibility == Visibility.Collapsed)
                yield break;
            yield return o;
            IEnumerable children = o switch
            {
                Panel panel => panel.Children,
                ItemsControl items => items.Items,
                ContentControl content => new[] { content.Content },
                UserControl control => new[] { control.Content },
                _ => Array.Empty<object>()
            };
            foreach (object child in children)
                foreach (object visible in Visible(child))
                    yield return visible;
        }
    }
}
