// The phone host's start: launches ShutterTimer and runs the UI loop on the main thread, while the
// commands are read from standard input on another. End of input closes the app.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using PhoneHost;

var phone = new Phone();
phone.Start();
var lines = new Queue<string>();
bool ended = false;
new Thread(() =>
{
    for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
    {
        string command = line;
        Deployment.Current.Dispatcher.BeginInvoke(() => lines.Enqueue(command));
    }
    Deployment.Current.Dispatcher.BeginInvoke(() => ended = true);
}) { IsBackground = true }.Start();
while (true)
{
    Deployment.Current.Dispatcher.Run(() => lines.Count > 0 || ended, TimeSpan.FromDays(1));
    if (lines.Count == 0)
    {
        phone.Run("quit");
        break;
    }
    string next = lines.Dequeue();
    Console.WriteLine("> " + next);
    if (!phone.Run(next))
        break;
}
