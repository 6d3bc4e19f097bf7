/*
 * Shows a live webcam preview inside a small movable, borderless-capable window and adds global
 * hotkeys, opacity, always-on-top, cursor-following and an update check. On load the form checks
 * the update file, builds its menu and timer, restores its saved size and position, and then
 * builds a DirectShow graph whose preview stream renders into the form as a child window. Graph
 * events reach the form as a private window message and are drained in HandleGraphEvent. A 1 ms
 * timer polls the keyboard for Ctrl shortcuts and moves the form when cursor tracking is on. Menu
 * labels double as the on/off state for topmost and tracking, and the COM interfaces are released
 * in Closeinterfaces when the form is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Capture2.My;
using DirectShowLib;

namespace Capture2.Capture_The_Webcam
{
    /// <summary>
    /// The form owns all graph interfaces as fields, so only one capture graph exists at a time and
    /// every method that touches them must tolerate them being null before CaptureVideo runs or
    /// after Closeinterfaces.
    /// </summary>
    public class Form1 : Form
    {
        [DllImport("user32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern short GetAsyncKeyState(int vKey);

        [DllImport("user32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern short GetKeyState(int nVirtKey);

        public enum PlayState
        {
            Stopped,
            Paused,
            Running,
            Init,
        }
 
        /// <summary>
        /// Only Stopped and Running are ever assigned; ChangePreviewState reads it to avoid calling
        /// Run on a graph that is already running.
        /// </summary>
        private PlayState CurrentState = PlayState.Stopped;

        /// <summary>
        /// 0x8000 is the first message number Windows leaves free for application-private messages,
        /// so WM_GRAPHNOTIFY becomes 0x8001.
        /// </summary>
        private int WM_APP;
        
        public int WM_GRAPHNOTIFY;
        
        private IVideoWindow VideoWindow = null;
        
        private IMediaControl MediaControl = null;
        
        private IMediaEventEx MediaEventEx = null;
        
        private IGraphBuilder GraphBuilder = null;
        
        private ICaptureGraphBuilder2 CaptureGraphBuilder = null;
        
        private DsROTEntry rot = null;
        
        private Point mouseOffset;
        
        /// <summary>
        /// 1 means the timer moves the form to follow the cursor, 0 means it stays put; only
        /// FollowCursor changes it.
        /// </summary>
        private int valTrace = 0;

        /// <summary>
        /// Holds the raw value of the last GetAsyncKeyState call; it is overwritten for each letter
        /// in KeyWordStart.
        /// </summary>
        private short keyPressed;

        private string FolderTemp = Environment.GetEnvironmentVariable("temp");

        private string VersionUpdt = "8";

        private string NameSoft = "CamoCube";

        private string NameFihUpdtSave = "updatCAMSCREEN.ini";

        /// <summary>
        /// The full address is the settings base address with the file name appended, the same name
        /// used for the local copy in the temp folder.
        /// </summary>
        private string AdressFihUpdt = MySettingsProperty.Settings.cnf_AdressUpdt + "updatCAMSCREEN.ini";

        private string SiteUpdt = "https://galravan.example/?page_id=281";

        private string messageUPDT = "No update";

        private string messageUPDTerror = "You are not connected to internet. Verify update is not possible.";

        /// <summary>
        /// Holds the integer read from the downloaded file; any value other than VersionUpdt counts
        /// as an update, whether higher or lower.
        /// </summary>
        private int VerifUpdateWeb;

        private string message;
        private string caption;

        private string messageVerifUpdt = "Verify update";

        private System.ComponentModel.IContainer components;

        private ToolStripMenuItem _Resize_Mnu;
        private ToolStripMenuItem _TopNotop_Mnu;
        private ToolStripMenuItem _Trace_Mnu;
        private ToolStripMenuItem _Shortcuts_Mnu;
        private ToolStripMenuItem _Update_Mnu;
        private ToolStripMenuItem _Exit_Mnu;
        private ToolStripMenuItem _About_Mnu;
        private Timer _Timo;

        public Form1()
        {
            Load += Form1_Load;
            MouseWheel += Main_Frm_MouseWheel;
            MouseDown += Main_Frm_MouseDown;
            MouseMove += Form1_MouseMove;
            Resize += Form1_Resize;
            // These values are set here rather than in field initializers because they read other
            // instance fields, which C# initializers can't do.
            WM_APP = 0x8000;
            WM_GRAPHNOTIFY = checked(WM_APP + 1);
            message = "Update For " + NameSoft + " available, download now ?";
            caption = "Update For " + NameSoft;
        }

        public bool GetControl()
        {
            // The high bit (0x8000) of the returned short is set while the key is held; the short
            // is sign-extended, so -32768 & 0x8000 is still non-zero and the test works.
            return (GetAsyncKeyState((int)Keys.ControlKey) & 0x8000) != 0;
        }

        /// <summary>
        /// DirectShow COM objects and Windows Forms both need a single-threaded apartment on the UI
        /// thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.Run(new Form1());
        }

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            Menu_Main = new System.Windows.Forms.ContextMenuStrip(components);
            Resize_Mnu = new System.Windows.Forms.ToolStripMenuItem();
            ToolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            TopNotop_Mnu = new System.Windows.Forms.ToolStripMenuItem();
            ToolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            Trace_Mnu = new System.Windows.Forms.ToolStripMenuItem();
            ToolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            Shortcuts_Mnu = new System.Windows.Forms.ToolStripMenuItem();
            ToolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            Update_Mnu = new System.Windows.Forms.ToolStripMenuItem();
            ToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            Exit_Mnu = new System.Windows.Forms.ToolStripMenuItem();
            ToolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            About_Mnu = new System.Windows.Forms.ToolStripMenuItem();
            Timo = new System.Windows.Forms.Timer(components);
            Menu_Main.SuspendLayout();
            SuspendLayout();
            Menu_Main.Font = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            Menu_Main.ImageScalingSize = new System.Drawing.Size(32, 32);
            Menu_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { Resize_Mnu, ToolStripSeparator6, TopNotop_Mnu, ToolStripSeparator7, Trace_Mnu, ToolStripSeparator8, Shortcuts_Mnu, ToolStripSeparator10, Update_Mnu, ToolStripSeparator2, Exit_Mnu, ToolStripSeparator9, About_Mnu });
            Menu_Main.Name = "Menu_Main";
            Menu_Main.Size = new System.Drawing.Size(218, 306);
            Resize_Mnu.Image = Capture2.My.Resources.Resources.resize_pic;
            Resize_Mnu.Name = "Resize_Mnu";
            Resize_Mnu.Size = new System.Drawing.Size(217, 38);
            Resize_Mnu.Text = "Resize";
            ToolStripSeparator6.Name = "ToolStripSeparator6";
            ToolStripSeparator6.Size = new System.Drawing.Size(214, 6);
            TopNotop_Mnu.Image = Capture2.My.Resources.Resources.notop_pic;
            TopNotop_Mnu.Name = "TopNotop_Mnu";
            TopNotop_Mnu.Size = new System.Drawing.Size(217, 38);
            TopNotop_Mnu.Text = "TOP";
            ToolStripSeparator7.Name = "ToolStripSeparator7";
            ToolStripSeparator7.Size = new System.Drawing.Size(214, 6);
            Trace_Mnu.Image = Capture2.My.Resources.Resources.trace_pic;
            Trace_Mnu.Name = "Trace_Mnu";
            Trace_Mnu.Size = new System.Drawing.Size(217, 38);
            Trace_Mnu.Text = "Tracking Cursor On";
            ToolStripSeparator8.Name = "ToolStripSeparator8";
            ToolStripSeparator8.Size = new System.Drawing.Size(214, 6);
            Shortcuts_Mnu.Image = Capture2.My.Resources.Resources.shortcut_ico;
            Shortcuts_Mnu.Name = "Shortcuts_Mnu";
            Shortcuts_Mnu.Size = new System.Drawing.Size(217, 38);
            Shortcuts_Mnu.Text = "Shortcuts";
            ToolStripSeparator10.Name = "ToolStripSeparator10";
            ToolStripSeparator10.Size = new System.Drawing.Size(214, 6);
            Update_Mnu.Image = Capture2.My.Resources.Resources.update_pic;
            Update_Mnu.Name = "Update_Mnu";
            Update_Mnu.Size = new System.Drawing.Size(217, 38);
            Update_Mnu.Text = "Update";
            ToolStripSeparator2.Name = "ToolStripSeparator2";
            ToolStripSeparator2.Size = new System.Drawing.Size(214, 6);
            Exit_Mnu.Image = Capture2.My.Resources.Resources.exit_pic;
            Exit_Mnu.Name = "Exit_Mnu";
            Exit_Mnu.Size = new System.Drawing.Size(217, 38);
            Exit_Mnu.Text = "Exit";
            ToolStripSeparator9.Name = "ToolStripSeparator9";
            ToolStripSeparator9.Size = new System.Drawing.Size(214, 6);
            About_Mnu.Image = Capture2.My.Resources.Resources.about_ico;
            About_Mnu.Name = "About_Mnu";
            About_Mnu.Size = new System.Drawing.Size(217, 38);
            About_Mnu.Text = "About";
            Timo.Enabled = true;
            Timo.Interval = 1;
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            ClientSize = new System.Drawing.Size(716, 397);
            ContextMenuStrip = Menu_Main;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "Form1";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "CamoCube";
            Menu_Main.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Builds and starts the preview graph; any failure, such as having no camera, is logged
        /// through AlertERROR and leaves the graph stopped, with CurrentState still Stopped.
        /// </summary>
        private void CaptureVideo()
        {
            try
            {
                // The graph and its interfaces must exist before the capture builder can be
                // attached to it.
                GetInterfaces();
                CaptureGraphBuilder.SetFiltergraph(GraphBuilder);
                var videoCaptureFilter = FindCaptureDevice();
                GraphBuilder.AddFilter(videoCaptureFilter, "Video Capture");
                // Connects the camera's preview pin through any needed filters to the default
                // video renderer; the renderer's window is what VideoWindow then controls.
                CaptureGraphBuilder.RenderStream(PinCategory.Preview, MediaType.Video, videoCaptureFilter, null, null);
                // The graph keeps its own reference to the filter after AddFilter, so the local
                // reference is released here.
                Marshal.ReleaseComObject(videoCaptureFilter);
                SetupVideoWindow();
                // Registers the graph in the Running Object Table so external graph tools can
                // inspect it; Closeinterfaces removes the entry.
                rot = new DsROTEntry(GraphBuilder);
                MediaControl.Run();
                CurrentState = PlayState.Running;
            }
            catch (Exception ERR_CaptureVideo)
            {
                AlertERROR("CaptureVideo", ERR_CaptureVideo.Message + "--" + ERR_CaptureVideo.GetType().ToString());
            }
        }

        /// <summary>
        /// The graph manager object is cast to three interfaces, so MediaControl, VideoWindow and
        /// MediaEventEx all refer to the same COM object as GraphBuilder.
        /// </summary>
        private void GetInterfaces()
        {
            GraphBuilder = (IGraphBuilder)new FilterGraph();
            CaptureGraphBuilder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
            MediaControl = (IMediaControl)this.GraphBuilder;
            VideoWindow = (IVideoWindow)this.GraphBuilder;
            MediaEventEx = (IMediaEventEx)this.GraphBuilder;
            // Graph events are posted to this form as WM_GRAPHNOTIFY, which WndProc routes to
            // HandleGraphEvent.
            MediaEventEx.SetNotifyWindow(this.Handle, WM_GRAPHNOTIFY, IntPtr.Zero);
        }

        /// <summary>
        /// Returns the first video input device; the caller owns the returned filter and must
        /// release it.
        /// </summary>
        public IBaseFilter FindCaptureDevice()
        {
            IEnumMoniker ppEnumMoniker = null;
            var pMoniker = new IMoniker[1];
            object source = null;
            ICreateDevEnum pCreateDevEnum = (ICreateDevEnum)new CreateDevEnum();
            // When the category has no devices this call leaves the enumerator null, which is
            // turned into an exception below.
            pCreateDevEnum.CreateClassEnumerator(FilterCategory.VideoInputDevice, out ppEnumMoniker, CDef.None);
            Marshal.ReleaseComObject(pCreateDevEnum);
            if (ppEnumMoniker == null)
            {
                throw new ApplicationException("No video capture device was detected.\\r\\n\\r\\nThis sample requires a video capture device, such as a USB WebCam,\\r\\nto be installed and working properly.  The sample will now close.");
            }

            // Next returns 0 only when it fetched the one requested moniker; otherwise no device
            // could be read.
            if (ppEnumMoniker.Next(pMoniker.Length, pMoniker, IntPtr.Zero) == 0)
            {
                Guid gUID = typeof(IBaseFilter).GUID;
                // Binding the moniker creates the actual capture filter, returned as IBaseFilter.
                pMoniker[0].BindToObject(null, null, ref gUID, out source);
            }
            else
            {
                Marshal.ReleaseComObject(ppEnumMoniker);
                throw new ApplicationException("Unable to access video capture device!");
            }

            Marshal.ReleaseComObject(pMoniker[0]);
            Marshal.ReleaseComObject(ppEnumMoniker);
            return (IBaseFilter)source;
        }

        /// <summary>
        /// The renderer window is parented to the form, given child styles so it draws inside the
        /// client area, sized, and only then made visible.
        /// </summary>
        public void SetupVideoWindow()
        {
            VideoWindow.put_Owner(this.Handle);
            VideoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren);
            ResizeVideoWindow();
            VideoWindow.put_Visible(OABool.True);
        }

        protected override void WndProc(ref Message m)
        {
            // Graph notifications are handled before the message is forwarded, and every message,
            // including this one, still goes on to the renderer and the base class.
            if (m.Msg == WM_GRAPHNOTIFY)
            {
                HandleGraphEvent();
            }

            if (VideoWindow != null)
            {
                // Forwards window messages to the renderer window, which needs them because it is
                // a child of this form.
                VideoWindow.NotifyOwnerMessage(m.HWnd, m.Msg, m.WParam, m.LParam);
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Drains every queued graph event with a zero timeout, freeing each one's parameters; the
        /// events themselves are not acted on.
        /// </summary>
        public void HandleGraphEvent()
        {
            EventCode evCode;
            IntPtr evParam1, evParam2;
            if (MediaEventEx == null)
            {
                return;
            }

            // GetEvent returns 0 while an event was taken, so the loop ends as soon as the queue
            // is empty.
            while (MediaEventEx.GetEvent(out evCode, out evParam1, out evParam2, 0) == 0)
            {
                MediaEventEx.FreeEventParams(evCode, evParam1, evParam2);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Closeinterfaces();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Teardown order matters: stop the graph, stop event delivery to the window, detach the
        /// renderer from the form, drop the table entry, and only then release the interfaces.
        /// </summary>
        public void Closeinterfaces()
        {
            if (MediaControl != null)
            {
                MediaControl.StopWhenReady();
            }

            CurrentState = PlayState.Stopped;
            if (MediaEventEx != null)
            {
                // Clearing the notify window stops the graph from posting to a handle that is
                // about to be destroyed.
                MediaEventEx.SetNotifyWindow(IntPtr.Zero, WM_GRAPHNOTIFY, IntPtr.Zero);
            }

            if (VideoWindow != null)
            {
                VideoWindow.put_Visible(OABool.False);
                // The renderer window is hidden and detached before release so it is not left as a
                // child of the closing form.
                VideoWindow.put_Owner(IntPtr.Zero);
            }

            if (rot != null)
            {
                rot.Dispose();
                rot = null;
            }

            if (MediaControl != null)
                Marshal.ReleaseComObject(MediaControl);
            MediaControl = null;
            if (MediaEventEx != null)
                Marshal.ReleaseComObject(MediaEventEx);
            MediaEventEx = null;
            if (VideoWindow != null)
                Marshal.ReleaseComObject(VideoWindow);
            VideoWindow = null;
            if (GraphBuilder != null)
                Marshal.ReleaseComObject(GraphBuilder);
            GraphBuilder = null;
            if (CaptureGraphBuilder != null)
                Marshal.ReleaseComObject(CaptureGraphBuilder);
            CaptureGraphBuilder = null;
        }

        /// <summary>
        /// Safe to call before the graph exists because it does nothing while MediaControl is null;
        /// stopping is always sent, starting only when not already running.
        /// </summary>
        public void ChangePreviewState(bool showVideo)
        {
            if (MediaControl != null)
            {
                if (showVideo)
                {
                    if (CurrentState != PlayState.Running)
                    {
                        MediaControl.Run();
                        CurrentState = PlayState.Running;
                    }
                }
                else
                {
                    MediaControl.StopWhenReady();
                    CurrentState = PlayState.Stopped;
                }
            }
        }

        public void ResizeVideoWindow()
        {
            if (VideoWindow != null)
            {
                // Coordinates are relative to the owner, so the video fills the whole client area;
                // Form1_Resize calls this on every size change.
                VideoWindow.SetWindowPosition(0, 0, ClientSize.Width, ClientSize.Height);
            }
        }

        internal virtual ContextMenuStrip Menu_Main { get; set; }

        /// <summary>
        /// Each menu property setter unhooks the Click handler from the old item and hooks it to
        /// the new one, so assigning an item in InitializeComponent is what wires its handler.
        /// </summary>
        internal virtual ToolStripMenuItem Resize_Mnu
        {
            get => _Resize_Mnu;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = Resize_Mnu_Click;
                var resize_Mnu = _Resize_Mnu;
                if (resize_Mnu != null)
                {
                    resize_Mnu.Click -= value2;
                }

                _Resize_Mnu = value;
                resize_Mnu = _Resize_Mnu;
                if (resize_Mnu != null)
                {
                    resize_Mnu.Click += value2;
                }
            }
        }

        internal virtual ToolStripSeparator ToolStripSeparator6 { get; set; }

        /// <summary>
        /// Assigning this item hooks TopNotop_Mnu_Click in the same way.
        /// </summary>
        internal virtual ToolStripMenuItem TopNotop_Mnu
        {
            get => _TopNotop_Mnu;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = TopNotop_Mnu_Click;
                var topNotop_Mnu = _TopNotop_Mnu;
                if (topNotop_Mnu != null)
                {
                    topNotop_Mnu.Click -= value2;
                }

                _TopNotop_Mnu = value;
                topNotop_Mnu = _TopNotop_Mnu;
                if (topNotop_Mnu != null)
                {
                    topNotop_Mnu.Click += value2;
                }
            }
        }

        internal virtual ToolStripSeparator ToolStripSeparator7 { get; set; }

        /// <summary>
        /// Assigning this item hooks Trace_Mnu_Click in the same way.
        /// </summary>
        internal virtual ToolStripMenuItem Trace_Mnu
        {
            get => _Trace_Mnu;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = Trace_Mnu_Click;
                var trace_Mnu = _Trace_Mnu;
                if (trace_Mnu != null)
                {
                    trace_Mnu.Click -= value2;
                }

                _Trace_Mnu = value;
                trace_Mnu = _Trace_Mnu;
                if (trace_Mnu != null)
                {
                    trace_Mnu.Click += value2;
                }
            }
        }

        internal virtual ToolStripSeparator ToolStripSeparator8 { get; set; }

        /// <summary>
        /// Assigning this item hooks Shortcuts_Mnu_Click in the same way.
        /// </summary>
        internal virtual ToolStripMenuItem Shortcuts_Mnu
        {
            get => _Shortcuts_Mnu;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = Shortcuts_Mnu_Click;
                var shortcuts_Mnu = _Shortcuts_Mnu;
                if (shortcuts_Mnu != null)
                {
                    shortcuts_Mnu.Click -= value2;
                }

                _Shortcuts_Mnu = value;
                shortcuts_Mnu = _Shortcuts_Mnu;
                if (shortcuts_Mnu != null)
                {
                    shortcuts_Mnu.Click += value2;
                }
            }
        }

        internal virtual ToolStripSeparator ToolStripSeparator10 { get; set; }

        /// <summary>
        /// Assigning this item hooks Update_Mnu_Click in the same way.
        /// </summary>
        internal virtual ToolStripMenuItem Update_Mnu
        {
            get => _Update_Mnu;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = Update_Mnu_Click;
                var update_Mnu = _Update_Mnu;
                if (update_Mnu != null)
                {
                    update_Mnu.Click -= value2;
                }

                _Update_Mnu = value;
                update_Mnu = _Update_Mnu;
                if (update_Mnu != null)
                {
                    update_Mnu.Click += value2;
                }
            }
        }

        internal virtual ToolStripSeparator ToolStripSeparator2 { get; set; }

        /// <summary>
        /// Assigning this item hooks Exit_Mnu_Click in the same way.
        /// </summary>
        internal virtual ToolStripMenuItem Exit_Mnu
        {
            get => _Exit_Mnu;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = Exit_Mnu_Click;
                var exit_Mnu = _Exit_Mnu;
                if (exit_Mnu != null)
                {
                    exit_Mnu.Click -= value2;
                }

                _Exit_Mnu = value;
                exit_Mnu = _Exit_Mnu;
                if (exit_Mnu != null)
                {
                    exit_Mnu.Click += value2;
                }
            }
        }

        internal virtual ToolStripSeparator ToolStripSeparator9 { get; set; }

        /// <summary>
        /// Assigning this item hooks About_Mnu_Click in the same way.
        /// </summary>
        internal virtual ToolStripMenuItem About_Mnu
        {
            get => _About_Mnu;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = About_Mnu_Click;
                var about_Mnu = _About_Mnu;
                if (about_Mnu != null)
                {
                    about_Mnu.Click -= value2;
                }

                _About_Mnu = value;
                about_Mnu = _About_Mnu;
                if (about_Mnu != null)
                {
                    about_Mnu.Click += value2;
                }
            }
        }

        /// <summary>
        /// Assigning the timer hooks Timo_Tick, and because InitializeComponent enables it, hotkey
        /// polling starts as soon as the form is built.
        /// </summary>
        internal virtual Timer Timo
        {
            get => _Timo;
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler value2 = Timo_Tick;
                var timo = _Timo;
                if (timo != null)
                {
                    timo.Tick -= value2;
                }

                _Timo = value;
                timo = _Timo;
                if (timo != null)
                {
                    timo.Tick += value2;
                }
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The update check runs first and can end the application before anything else is
            // built.
            UpdateVerif();
            InitializeComponent();
            // Must follow InitializeComponent, which sets a centered start position and a default
            // client size that would otherwise replace the saved geometry.
            ConfFormSizeAxesOpen();
            CaptureVideo();
        }

        private void Main_Frm_MouseWheel(object sender, MouseEventArgs e)
        {
            // Scrolling up adds 0.1 until the form clamps at 1.0; scrolling down subtracts only
            // from 0.5 upward, so 0.5 drops to 0.4 and then stops, leaving the window partly
            // visible.
            if (e.Delta > 0)
            {
                Opacity += 0.1;
            }
            else if (Opacity >= 0.5)
            {
                Opacity -= 0.1;
            }
        }

        private void Main_Frm_MouseDown(object sender, MouseEventArgs e)
        {
            // Stores the negated client-relative click point; for a click at (30, 20) the offset
            // is (-30, -20).
            mouseOffset = checked(new Point(-e.X, -e.Y));
            if (e.Button == MouseButtons.Right)
            {
                OpenMenu();
            }
        }

        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var mousePos = Control.MousePosition;
                mousePos.Offset(mouseOffset.X, mouseOffset.Y);
                // The form moves so the clicked point stays under the cursor: with the cursor at
                // screen (500, 300) and an offset of (-30, -20), the form goes to (470, 280).
                Location = mousePos;
            }
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            // Minimizing stops the graph and restoring restarts it; a maximized window leaves the
            // play state unchanged.
            if (WindowState == FormWindowState.Minimized)
            {
                ChangePreviewState(false);
            }

            if (WindowState == FormWindowState.Normal)
            {
                ChangePreviewState(true);
            }

            ResizeVideoWindow();
        }

        private void Resize_Mnu_Click(object sender, EventArgs e)
        {
            ResizeFORM();
        }

        private void TopNotop_Mnu_Click(object sender, EventArgs e)
        {
            TopNoTop();
        }

        private void Trace_Mnu_Click(object sender, EventArgs e)
        {
            FollowCursor();
        }

        private void Shortcuts_Mnu_Click(object sender, EventArgs e)
        {
            // This text must be kept in step with the letters tested in KeyWordStart.
            MessageBox.Show("CTRL + F = Follow Cursor On/Off\r\nCTRL + M = Open Menu\r\nCTRL + R = Open/Close Resize\r\nCTRL + T = Top/No Top\r\nCTRL + X = Quit\r\nCTRL + Z = Change Size Form", "Shortcuts");
        }

        private void Update_Mnu_Click(object sender, EventArgs e)
        {
            UpdateVerifClik();
        }

        private void Exit_Mnu_Click(object sender, EventArgs e)
        {
            GoExit();
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private void GoExit()
        {
            try
            {
                ConfFormSizeAxesSave();
                ProjectData.EndApp();
            }
            catch (Exception ERR_GoExit)
            {
                AlertERROR("Exit_Mnu_Click", ERR_GoExit.Message + "--" + ERR_GoExit.GetType().ToString());
            }
        }

        private void About_Mnu_Click(object sender, EventArgs e)
        {
            MessageBox.Show("CamoCube by NORLATOR MEDIA\r\nContact: norlator@galravan.example\r\nSite: galravan.example", "About");
        }

        /// <summary>
        /// Switching to manual positioning is what lets the saved location take effect; the default
        /// settings give 260 x 260 at (1, 1).
        /// </summary>
        private void ConfFormSizeAxesOpen()
        {
            StartPosition = FormStartPosition.Manual;
            Width = MySettingsProperty.Settings.cnf_WithForm;
            Height = MySettingsProperty.Settings.cnf_HeightForm;
            Location = new Point(MySettingsProperty.Settings.cnf_XposForm, MySettingsProperty.Settings.cnf_YposForm);
        }

        private void ConfFormSizeAxesSave()
        {
            MySettingsProperty.Settings.cnf_WithForm = Width;
            MySettingsProperty.Settings.cnf_HeightForm = Height;
            MySettingsProperty.Settings.cnf_XposForm = Location.X;
            MySettingsProperty.Settings.cnf_YposForm = Location.Y;
            // Only user-scoped values are written; the update address is application-scoped and
            // read-only.
            MySettingsProperty.Settings.Save();
        }

        private void OpenMenu()
        {
            Menu_Main.Show(Cursor.Position);
        }

        /// <summary>
        /// Toggles between no border, where the form can only be moved by dragging, and a sizable
        /// tool-window border that allows resizing.
        /// </summary>
        private void ResizeFORM()
        {
            if (FormBorderStyle == FormBorderStyle.None)
            {
                FormBorderStyle = FormBorderStyle.SizableToolWindow;
            }
            else
            {
                FormBorderStyle = FormBorderStyle.None;
            }
        }

        private void ChangeSizeForm()
        {
            try
            {
                // Sets a fixed 250 x 250 size; the Resize event then refits the video window.
                Width = 250;
                Height = 250;
            }
            catch (Exception ERR_ChangeSizeForm)
            {
                AlertERROR("ChangeSizeForm", ERR_ChangeSizeForm.Message + "--" + ERR_ChangeSizeForm.GetType().ToString());
            }
        }

        /// <summary>
        /// The menu label is the state: "TOP" means the form is not topmost yet, so clicking makes
        /// it topmost and relabels it "NO TOP".
        /// </summary>
        private void TopNoTop()
        {
            if (TopNotop_Mnu.Text == "TOP")
            {
                TopNotop_Mnu.Text = "NO TOP";
                TopMost = true;
            }
            else
            {
                TopNotop_Mnu.Text = "TOP";
                TopMost = false;
            }
        }

        /// <summary>
        /// The label again holds the state; "Tracking Cursor On" is the offer shown while tracking
        /// is off, and clicking sets valTrace to 1.
        /// </summary>
        private void FollowCursor()
        {
            if (Trace_Mnu.Text == "Tracking Cursor On")
            {
                Trace_Mnu.Text = "Tracking Cursor Off";
                valTrace = 1;
            }
            else
            {
                Trace_Mnu.Text = "Tracking Cursor On";
                valTrace = 0;
            }
        }

        /// <summary>
        /// Runs on the UI thread at the timer's interval, so hotkeys and cursor tracking are only
        /// as responsive as the timer actually fires.
        /// </summary>
        private void Timo_Tick(object sender, EventArgs e)
        {
            try
            {
                KeyWordStart();
                if (valTrace == 1)
                    Location = new Point(Cursor.Position.X, Cursor.Position.Y + 40);
            }
            catch (Exception ERR_Timo_Tick)
            {
                AlertERROR("Timo_Tick", ERR_Timo_Tick.Message + "--" + ERR_Timo_Tick.GetType().ToString());
            }
        }

        /// <summary>
        /// -32767 is 0x8001 as a short: the key is down now and was pressed since the previous
        /// query, so a held key fires once rather than on every tick, and Ctrl must be held at the
        /// same time.
        /// </summary>
        private void KeyWordStart()
        {
            keyPressed = GetAsyncKeyState((int)Keys.F);
            if (keyPressed == -32767 && GetControl())
            {
                FollowCursor();
            }

            keyPressed = GetAsyncKeyState((int)Keys.M);
            if (keyPressed == -32767 && GetControl())
            {
                OpenMenu();
            }

            keyPressed = GetAsyncKeyState((int)Keys.R);
            if (keyPressed == -32767 && GetControl())
            {
                ResizeFORM();
            }

            keyPressed = GetAsyncKeyState((int)Keys.T);
            if (keyPressed == -32767 && GetControl())
            {
                TopNoTop();
            }

            keyPressed = GetAsyncKeyState((int)Keys.X);
            if (keyPressed == -32767 && GetControl())
            {
                GoExit();
            }

            keyPressed = GetAsyncKeyState((int)Keys.Z);
            if (keyPressed == -32767 && GetControl())
            {
                ChangeSizeForm();
            }
        }

        /// <summary>
        /// Runs at startup; unlike UpdateVerifClik it stays silent when the versions match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private void UpdateVerif()
        {
            if (File.Exists(FolderTemp + "\\" + NameFihUpdtSave))
            {
                // The old copy is deleted first so a stale file is never read if the download
                // doesn't replace it.
                FileSystem.Kill(FolderTemp + "\\" + NameFihUpdtSave);
            }

            try
            {
                MyProject.Computer.Network.DownloadFile(AdressFihUpdt, FolderTemp + "\\" + NameFihUpdtSave);
                using (var sr = new StreamReader(FolderTemp + "\\" + NameFihUpdtSave, Encoding.Default))
                {
                    // The whole file must be a bare integer; text such as "8\r\n" or a blank file
                    // makes ToInteger throw InvalidCastException, which is logged below.
                    VerifUpdateWeb = Conversions.ToInteger(sr.ReadToEnd());
                }
                if (VerifUpdateWeb != Conversions.ToDouble(VersionUpdt))
                {
                    AnnonceUpdate();
                }
            }
            catch (WebException)
            {
                // When the download fails, an empty file is left in place and the user is told the
                // check was not possible; exceptions other than these two are not caught here.
                File.Create(FolderTemp + "\\" + NameFihUpdtSave).Close();
                MessageBox.Show(messageUPDTerror, messageVerifUpdt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (InvalidCastException ERR_UpdateVerif)
            {
                AlertERROR("UpdateVerif", ERR_UpdateVerif.Message);
            }
        }

        /// <summary>
        /// The same check started from the menu, which also reports when no update is found.
        /// </summary>
        private void UpdateVerifClik()
        {
            if (File.Exists(FolderTemp + "\\" + NameFihUpdtSave))
            {
                File.Delete(FolderTemp + "\\" + NameFihUpdtSave);
            }

            try
            {
                MyProject.Computer.Network.DownloadFile(AdressFihUpdt, FolderTemp + "\\" + NameFihUpdtSave);
                using (var sr = new StreamReader(FolderTemp + "\\" + NameFihUpdtSave, Encoding.Default))
                {
                    VerifUpdateWeb = Conversions.ToInteger(sr.ReadToEnd());
                }
                if (VerifUpdateWeb != Conversions.ToDouble(VersionUpdt))
                {
                    AnnonceUpdate();
                }
                else
                {
                    MessageBox.Show(messageUPDT, messageVerifUpdt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (WebException)
            {
                File.Create(FolderTemp + "\\" + NameFihUpdtSave).Close();
                MessageBox.Show(messageUPDTerror, messageVerifUpdt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (InvalidCastException ERR_UpdateVerifClik)
            {
                AlertERROR("UpdateVerifClik", ERR_UpdateVerifClik.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private void AnnonceUpdate()
        {
            // The question is asked outside the try, so only opening the page and ending the
            // application are guarded.
            var r = MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            try
            {
                if (r == DialogResult.Yes)
                {
                    // Opens the update page with the system's default handler and then ends the
                    // application so the new version can be installed.
                    Process.Start(SiteUpdt);
                    ProjectData.EndApp();
                }
            }
            catch (Exception ERR_AnnonceUpdate)
            {
                AlertERROR("AnnonceUpdate", ERR_AnnonceUpdate.Message);
            }
        }

        /// <summary>
        /// Appends a block with the time, section and message to errorFile.log beside the
        /// executable, then offers to open it; the returned section name is not used by callers.
        /// </summary>
        public string AlertERROR(string sectionERROR, string NotifERROR)
        {
            var messERROR = "Error! The program will continue." + "\r\nOpen, error log file?" + "\r\n[" + Application.StartupPath + "\\" + "errorFile.log" + "]";
            var titleERROR = "CamoCube - Error -";
            // The log file is created on first use; if it can't be written, the exception leaves
            // this method and reaches the caller's catch block.
            var w = File.AppendText(Application.StartupPath + "\\" + "errorFile.log");
            w.Write("----------------------------------------------------------------------------------");
            w.WriteLine();
            w.Write("Date: [ " + Conversions.ToString(DateAndTime.Now) + " ] | CamoCube - Main_Frm");
            w.WriteLine();
            w.Write("Error section [ " + sectionERROR + " ]");
            w.WriteLine();
            w.Write("Error message:\r\n" + NotifERROR);
            w.WriteLine();
            w.Write("----------------------------------------------------------------------------------");
            w.WriteLine();
            w.Close();
            var saveERROR = MessageBox.Show(messERROR, titleERROR, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (saveERROR == DialogResult.Yes)
            {
                // Opens the log with whatever program the system associates with .log files.
                Process.Start(Application.StartupPath + "\\" + "errorFile.log");
            }

            return sectionERROR;
        }
    }
}
