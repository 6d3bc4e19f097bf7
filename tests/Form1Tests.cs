// One test for each job of Capture2's window, through Form1 as Form1.Main starts it.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Capture2.Capture_The_Webcam;
using Capture2.My;
using Xunit;

namespace Capture2.Tests
{
    /// <summary>
    /// Most tests wrap their work in a Boxes scope and assert on the message texts gathered in its
    /// Shown list, and they close every form they start before that scope ends.
    /// </summary>
    public class Form1Tests
    {
        [Fact]
        public void AlertErrorLogsADatedEntryAndAsksWhetherToOpenIt()
        {
            // The log is seeded with a known line so the test can check that AlertERROR appends
            // its entry after it instead of overwriting the file.
            string log = Path.Combine(Application.StartupPath, "errorFile.log");
            File.WriteAllText(log, "earlier entry\r\n");
            using (var boxes = new Boxes())
            {
                // AlertERROR hands back the section name it was given, and exactly one box must
                // appear, offering to open the log.
                Assert.Equal("TestSection", new Form1().AlertERROR("TestSection", "test message"));
                Assert.Contains("Open, error log file?", boxes.Shown.Single());
            }
            string entry = File.ReadAllText(log);
            Assert.StartsWith("earlier entry\r\n", entry);
            // The time is read back from the "Date: [ ... ]" field and must lie between now and
            // one minute earlier, so an entry stamped in the future fails the range as well.
            var date = DateTime.Parse(Regex.Match(entry, @"Date: \[ (.+) \]").Groups[1].Value);
            Assert.InRange(DateTime.Now - date, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            Assert.Contains("Error section [ TestSection ]", entry);
            Assert.Contains("Error message:\r\ntest message", entry);
        }

        [Fact]
        public void FindCaptureDeviceReportsThatThereIsNoCamera()
        {
            // With no camera present the search throws ApplicationException, and only the start of
            // its message is fixed.
            var error = Assert.Throws<ApplicationException>(() => new Form1().FindCaptureDevice());
            Assert.StartsWith("No video capture device was detected.", error.Message);
        }

        [Fact]
        public void PreviewFollowsTheWindowAndClosingReleasesTheGraph()
        {
            using (var boxes = new Boxes())
            {
                var form = Desktop.Start();
                // Starting without a camera produces the error-log offer as the only box.
                Assert.Contains("Open, error log file?", boxes.Shown.Single());
                form.Resize_Mnu.PerformClick(); // the window manager minimizes a frameless window; Mono draws its tool windows itself
                Desktop.Pump();
                // The native standard error written while the window is minimized and restored is
                // captured, and the assertions below look in it for the graph calls by name.
                string driven = Desktop.NativeStandardError(() =>
                {
                    Desktop.Xdotool("search --name " + form.Text + " windowminimize");
                    Desktop.Pump();
                    Desktop.Xdotool("search --name " + form.Text + " windowactivate");
                    Desktop.Pump();
                });
                // Minimizing must stop the graph, and restoring must run it again and then size
                // the video to the whole client area, in that order; for example, a 250 by 250
                // client area would need "SetWindowPosition 0,0 250x250".
                Assert.Matches(@"StopWhenReady, stopped\n(.*\n)*.*Run, running\n(.*\n)*.*SetWindowPosition 0,0 " + form.ClientSize.Width + "x" + form.ClientSize.Height, driven);
                Assert.Contains("NotifyOwnerMessage", driven);
                // Closing the form must release both COM objects, so the graph builder and the
                // graph must each be reported as freed.
                string closed = Desktop.NativeStandardError(form.Close);
                Assert.Contains("CaptureGraphBuilder2 released, freed", closed);
                Assert.Contains("FilterGraph released, freed", closed);
            }
        }

        [Fact]
        public void CtrlShortcutsAreReadFromTheKeyboardAsTheMenuDoes()
        {
            using (new Boxes())
            {
                var form = Desktop.Start();
                // Ctrl+T turns TopMost on and switches the item's text to offer the opposite
                // action.
                Desktop.Press("ctrl", "t");
                Assert.True(form.TopMost);
                Assert.Equal("NO TOP", form.TopNotop_Mnu.Text);
                // The menu item drives the same toggle as the shortcut, so clicking it turns
                // TopMost off again.
                form.TopNotop_Mnu.PerformClick();
                Assert.False(form.TopMost);
                Assert.Equal("TOP", form.TopNotop_Mnu.Text);
                Desktop.Press("ctrl");
                Desktop.Press("t");
                Assert.False(form.TopMost); // Ctrl was let go before the letter
                // Ctrl+R removes the border, and the Resize item then brings back a sizable
                // tool-window frame.
                Desktop.Press("ctrl", "r");
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                form.Resize_Mnu.PerformClick();
                Assert.Equal(FormBorderStyle.SizableToolWindow, form.FormBorderStyle);
                // Ctrl+Z sets the window back to 250 by 250.
                Desktop.Press("ctrl", "z");
                Assert.Equal(new Size(250, 250), form.Size);
                form.Close();
            }
        }

        [Fact]
        public void UpdateItemSaysNoUpdateWhenTheServerAnnouncesThisVersion()
        {
            using (var boxes = new Boxes())
            {
                var form = Desktop.Start();
                Assert.Contains("Open, error log file?", boxes.Shown.Single()); // no camera; the update check at start is silent
                // The start-up box is dropped so the next assertion sees only the box from the
                // menu click.
                boxes.Shown.Clear();
                form.Update_Mnu.PerformClick();
                // When the server announces the running version, the menu check reports that there
                // is no update.
                Assert.Equal("Verify update: No update", boxes.Shown.Single());
                form.Close();
            }
        }

        [Fact]
        public void AnotherVersionAsksWhetherToDownloadItAtStartAndFromTheMenu()
        {
            // The announced version lives on the shared UpdateServer.Instance, so the finally
            // block puts it back to 8 even when an assertion fails, and the other tests see 8
            // again.
            UpdateServer.Instance.Version = "9";
            try
            {
                using (var boxes = new Boxes())
                {
                    var form = Desktop.Start();
                    // Any announced version other than the running one brings up the download
                    // offer, both at start and from the menu.
                    Assert.EndsWith("available, download now ?", boxes.Shown.First());
                    boxes.Shown.Clear();
                    form.Update_Mnu.PerformClick();
                    Assert.EndsWith("available, download now ?", boxes.Shown.Single());
                    Assert.True(form.Visible);
                    form.Close();
                }
            }
            finally
            {
                UpdateServer.Instance.Version = "8";
            }
        }

        [Fact]
        public void WithoutTheServerTheUpdateCheckSaysNotConnectedAndLeavesAnEmptyFile()
        {
            const string notConnected = "Verify update: You are not connected to internet. Verify update is not possible.";
            using (var boxes = new Boxes())
            {
                // FreePort supplies a port that nothing listens on, so the update request cannot
                // connect.
                var form = Desktop.Start("http://127.0.0.1:" + Desktop.FreePort() + "/2016/updt/");
                Assert.Equal(notConnected, boxes.Shown.First());
                boxes.Shown.Clear();
                form.Update_Mnu.PerformClick();
                Assert.Equal(notConnected, boxes.Shown.Single());
                // Even the failed check leaves updatCAMSCREEN.ini in the temp folder, with a
                // length of zero.
                Assert.Equal(0, new FileInfo(Path.Combine(Environment.GetEnvironmentVariable("temp"), "updatCAMSCREEN.ini")).Length);
                form.Close();
            }
        }

        [Fact]
        public void StartShowsTheWindowWithItsMenuAndIcon()
        {
            using (new Boxes())
            {
                var form = Desktop.Start();
                Assert.True(form.Visible);
                // The form's context menu is the Menu_Main object itself.
                Assert.Same(form.Menu_Main, form.ContextMenuStrip);
                // Seven menu items must carry an image; OfType leaves out separators, and items
                // without an image are not counted.
                Assert.Equal(7, form.Menu_Main.Items.OfType<ToolStripMenuItem>().Count(item => item.Image != null));
                Assert.Equal(new Size(16, 16), form.Icon.Size); // the blank placeholder of Form1.resx
                Assert.Equal(Color.FromArgb(64, 64, 64), form.BackColor);
                form.Close();
            }
        }

        [Fact]
        public void RightClickOpensTheContextMenu()
        {
            using (new Boxes())
            {
                var form = Desktop.Start();
                // Call reaches the protected OnMouseDown handler, so the test feeds in a right
                // click without a real pointer.
                Desktop.Call(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
                Assert.True(form.Menu_Main.Visible);
                form.Menu_Main.Close();
                form.Close();
            }
        }

        [Fact]
        public void TrackingCursorKeepsTheWindow40PixelsBelowTheCursorWhileOn()
        {
            using (new Boxes())
            {
                var form = Desktop.Start();
                // The first click turns tracking on, and the form then follows the pointer 40
                // pixels below it: a pointer at 300,200 puts the form at 300,240.
                form.Trace_Mnu.PerformClick();
                Desktop.Xdotool("mousemove 300 200");
                Desktop.Pump();
                Assert.Equal(new Point(300, 240), form.Location);
                // The second click turns tracking off and sets the text back to the offer to turn
                // it on, so moving the pointer to 100,100 must leave the form at 300,240.
                form.Trace_Mnu.PerformClick();
                Assert.Equal("Tracking Cursor On", form.Trace_Mnu.Text);
                Desktop.Xdotool("mousemove 100 100");
                Desktop.Pump();
                Assert.Equal(new Point(300, 240), form.Location);
                form.Close();
            }
        }

        [Fact]
        public void ShortcutsAndAboutShowTheirBoxes()
        {
            using (var boxes = new Boxes())
            {
                var form = Desktop.Start();
                // Clearing the start-up boxes makes index 0 the Shortcuts box and index 1 the
                // About box, in click order.
                boxes.Shown.Clear();
                form.Shortcuts_Mnu.PerformClick();
                form.About_Mnu.PerformClick();
                Assert.StartsWith("Shortcuts: CTRL + F = Follow Cursor On/Off\r\nCTRL + M = Open Menu", boxes.Shown[0]);
                Assert.StartsWith("About: ", boxes.Shown[1]);
                Assert.Equal(2, boxes.Shown.Count);
                form.Close();
            }
        }

        [Fact]
        public void SavedSizeAndPlaceAreRestoredByTheNextStart()
        {
            var bounds = new Rectangle(60, 70, 300, 280);
            using (new Boxes())
            {
                var form = Desktop.Start();
                form.Bounds = bounds;
                // Pumping lets the new bounds reach the window before ConfFormSizeAxesSave stores
                // the size and place.
                Desktop.Pump();
                Desktop.Call(form, "ConfFormSizeAxesSave");
                form.Close();
                // Reload discards the in-memory settings and reads the saved ones again, so the
                // next Start uses what was actually persisted.
                MySettings.Default.Reload();
                var next = Desktop.Start();
                Assert.Equal(bounds.Size, next.Size);
                // the place as the X server has it: Mono's Location sometimes reads 0,0 under a window manager
                Assert.Equal("Position: 60,70", Regex.Match(Desktop.Xdotool("search --name ^CamoCube$ getwindowgeometry"), "Position: [0-9,]+").Value);
                next.Close();
            }
        }

        [Fact]
        public void WheelRaisesTheOpacityAndLowersItOnlyFromHalfUp()
        {
            using (new Boxes())
            {
                var form = Desktop.Start();
                form.Opacity = 0.5;
                // Starting at 0.5, one wheel step down gives 0.4, and a second step down leaves
                // 0.4 because lowering happens only from 0.5 up; a step up then returns the
                // opacity to 0.5.
                foreach (var (delta, opacity) in new[] { (-120, 0.4), (-120, 0.4), (120, 0.5) })
                {
                    Desktop.Call(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
                    // The opacity is compared to two decimal places, since it may not hold 0.4
                    // exactly.
                    Assert.Equal(opacity, form.Opacity, 2);
                }
                form.Close();
            }
        }

        [Fact]
        public void DraggingWithTheLeftButtonMovesTheWindowByTheMouseOffset()
        {
            using (new Boxes())
            {
                var form = Desktop.Start();
                // Pressing at client point 10,20 records the grab offset, so with the pointer at
                // screen point 400,300 the move puts the form at 400−10, 300−20, which is 390,280.
                Desktop.Call(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
                Desktop.Xdotool("mousemove 400 300");
                Desktop.Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 10, 20, 0));
                Assert.Equal(new Point(390, 280), form.Location);
                form.Close();
            }
        }
    }
}
