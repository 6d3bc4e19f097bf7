// What the tests need around Capture2's window: the message boxes that a job opens, answered and
// kept; the message loop pumped; the update server's stand-in on 127.0.0.1; the ole32 stand-in's lines.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Capture2.Capture_The_Webcam;
using Capture2.My;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Capture2.Tests
{
    /// <summary>Answers every message box No (or its only button) while it lives, and keeps each box's "caption: text".</summary>
    sealed class Boxes : IDisposable
    {
        public readonly List<string> Shown = new List<string>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 10 };

        public Boxes()
        {
            timer.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Shown.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    var buttons = box.Controls.OfType<Button>().ToList();
                    (buttons.FirstOrDefault(b => b.Text == "No") ?? buttons.First()).PerformClick();
                }
            };
            timer.Start();
        }

        public void Dispose() => timer.Dispose();
    }

    /// <summary>Serves the version file at the address of the setting cnf_AdressUpdt.</summary>
    sealed class UpdateServer
    {
        public static readonly UpdateServer Instance = new UpdateServer();
        public string Version = "8";
        public readonly string Address = "http://127.0.0.1:" + Desktop.FreePort() + "/2016/updt/";
        private readonly HttpListener listener = new HttpListener();

        private UpdateServer()
        {
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var body = Encoding.ASCII.GetBytes(Version);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }
    }

    static class Desktop
    {
        /// <summary>A shown Form1, as Form1.Main starts it, its update check pointed at the given address.</summary>
        public static Form1 Start(string updateAddress = null)
        {
            MySettings.Default["cnf_AdressUpdt"] = updateAddress ?? UpdateServer.Instance.Address;
            var form = new Form1();
            form.FormClosed += (sender, e) => form.Timo.Dispose(); // else a closed form's timer goes on polling the keys
            form.Show();
            Pump();
            return form;
        }

        public static void Pump()
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 250)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Holds the keys down together on the X server until the form's timer has polled them.</summary>
        public static void Press(params string[] keys)
        {
            Xdotool("keydown " + string.Join(" keydown ", keys));
            Pump();
            Xdotool("keyup " + string.Join(" keyup ", keys.Reverse()));
            Pump();
        }

        public static string Xdotool(string arguments)
        {
            var xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = xdotool.StandardOutput.ReadToEnd();
            xdotool.WaitForExit();
            return output;
        }

        public static object Call(Form1 form, string method, params object[] arguments) =>
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, arguments);

        /// <summary>What native code (the ole32 stand-in) writes to standard error while the action runs.</summary>
        public static string NativeStandardError(Action action)
        {
            string path = Path.GetTempFileName();
            int saved = dup(2), file = creat(path, Convert.ToInt32("644", 8));
            dup2(file, 2);
            close(file);
            try
            {
                action();
            }
            finally
            {
                dup2(saved, 2);
                close(saved);
            }
            return File.ReadAllText(path);
        }

        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int creat(string path, int mode);
        [DllImport("libc")] private static extern int close(int fd);
    }
}
