/*
 * Runs a form that receives tray commands from the dock. When one of two custom window messages
 * arrives, WndProc reads the pending arguments from Settings and hands them to ProcessArgs.
 * ProcessArgs clears the stored arguments, validates them and opens or closes a tray through
 * TrayManager. Two UI-thread timers control the lifetime. One closes the server once the
 * "ObjectDockServer" window can no longer be found. The other relaunches the process after a long
 * idle period. Closing the form exits the whole application.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ObjectDockTray.Helpers;

namespace ObjectDockTray
{
    public class Server : Form
    {
        /// <summary>
        /// One message reads the parameters stored as an array. WM_SETDATA2 reads the flat string
        /// and splits it with CommandLineToArgs. WM_SETDATA is internal, so other code in the
        /// assembly can use it.
        /// </summary>
        internal const int WM_SETDATA = 2247;
        const int WM_SETDATA2 = 2248;

        private System.ComponentModel.IContainer components = null;

        public Server()
        {
            InitializeComponent();

            // CreateControl ensures the window handle exists before SetProp tags it, even though
            // the form is never shown here.
            CreateControl();

            // This window property is the marker placed on this form's handle.
            Win32.SetProp(Handle, "ODTrayServer", (IntPtr)1);

            var ObjectDockExitedTimer = new Timer();
            ObjectDockExitedTimer.Interval = 2000; // Every 2 seconds
            ObjectDockExitedTimer.Tick += (s, e) =>
                {
                    // FindWindow_NoTitle is called with the class name "ObjectDockServer" and a
                    // zero title pointer.
                    IntPtr DockWindow = Win32.FindWindow_NoTitle("ObjectDockServer", IntPtr.Zero);
                    if (DockWindow != IntPtr.Zero)
                    {
                        // Oh you exist, wonderful, everything is fine.
                        return;
                    }
                    else
                    {
                        try
                        {
                            Close();
                        }
                        catch
                        {
                            // Wtf.
                        }

                        // The timer stops after the close attempt whether or not Close threw, so
                        // the shutdown is tried only once.
                        ObjectDockExitedTimer.Stop();
                    }
                };
            ObjectDockExitedTimer.Start();


            // Every 5 minutes, once a command has arrived, none has for 5 minutes and no tray is
            // open, this relaunches the executable with "/delaystart" and closes the current process.
            var IdleExitTimer = new Timer();
            IdleExitTimer.Interval = 300000; // 5 minutes
            IdleExitTimer.Tick += (s, e) =>
                {
                    // LastAction stays at MinValue until the first command, so a server that has
                    // never been used does not restart itself.
                    if (LastAction == DateTime.MinValue)
                        return;

                    // If the tray's opebn nothing to do
                    TimeSpan IdleFor = DateTime.Now - LastAction;
                    // The idle period is measured against the timer's own interval. For example, a
                    // command 4 minutes before this tick gives 240000 ms, which is less than
                    // 300000, so nothing happens until a later tick.
                    if (IdleFor.TotalMilliseconds < IdleExitTimer.Interval)
                        return;
                    if (TrayManager.Active)
                        return;

                    try
                    {
                        // The replacement process is started before this form closes. OnClosed
                        // then calls Application.Exit, which ends the current process.
                        System.Diagnostics.Process.Start(Application.ExecutablePath, "/delaystart");
                        Close();
                    }
                    catch
                    {
                        //Wtf.
                    }

                    IdleExitTimer.Stop();
                };
            IdleExitTimer.Start();

        }

        protected override void OnClosed(EventArgs e)
        {
            // Closing this form ends the message loop of the whole application, including any open
            // trays.
            Application.Exit();
            base.OnClosed(e);
        }

        

        protected override void WndProc(ref Message m)
        {
            // The message is still passed to base.WndProc after processing, so default handling is
            // kept.
            if (m.Msg == WM_SETDATA)
                ProcessArgs(Settings.PassedParameters);
            else if (m.Msg == WM_SETDATA2)
                ProcessArgs(CommandLineToArgs(Settings.PassedParametersFlat));

            base.WndProc(ref m);
        }


        [DllImport( "shell32.dll", SetLastError=true )]
        static extern IntPtr CommandLineToArgvW( [MarshalAs( UnmanagedType.LPWStr )] string lpCmdLine, out int pNumArgs );

        /// <summary>
        /// Splits a flat command line into arguments using Windows quoting rules. For example,
        /// "/retracttasklist abc" gives ["/retracttasklist", "abc"]. An empty string or a failed
        /// call gives an empty array.
        /// </summary>
        public static string[] CommandLineToArgs(string commandLine)
        {
            if (commandLine == "")
                return new string[0];

            int argc;
            var argv = CommandLineToArgvW(commandLine, out argc );
            if (argv == IntPtr.Zero)
                return new string[0];

            var args = new string[argc];
            try
            {
                for (var i = 0; i < args.Length; i++)
                {
                    // The native result is a contiguous array of argc pointers to Unicode strings,
                    // so entry i is at offset i * IntPtr.Size.
                    var p = Marshal.ReadIntPtr(argv, i * IntPtr.Size);
                    args[i] = Marshal.PtrToStringUni(p);
                }

                return args;
            }
            finally
            {
                // The native array is freed in finally, so it is released even if copying a string
                // throws.
                Marshal.FreeHGlobal(argv);
            }
        }

        /// <summary>
        /// LastAction is static and shared with the idle timer in the constructor. It is updated
        /// for every non-empty argument list, including unknown commands.
        /// </summary>
        static DateTime LastAction = DateTime.MinValue;

        internal void ProcessArgs(string[] args)
        {
            // Clear for startup
            Settings.PassedParameters = null;
            // Both stores are emptied before the arguments are validated, so a malformed or
            // unknown command is still used up and not read again on the next message.
            Settings.PassedParametersFlat = null;

            // Only called if there are args
            if (args == null || args.Length == 0)
                return;

            LastAction = DateTime.Now;

            switch (args[0])
            {
                case "/retracttasklist":
                    {
                        // Exactly two arguments are required: the command and the hash ID of the
                        // tray to close.
                        if (args.Length != 2)
                            return;

                        string HashID = args[1];
                        TrayManager.CloseTray(HashID);

                        break;
                    }
                case "/tasklist":
                    {
                        // Exactly nine arguments are required: the command, the hash ID, X, Y,
                        // width and height, the window to follow, the parent window, and the
                        // direction. For example, "/tasklist abc 10 20 30 40 0 0 1" gives Bounds
                        // (10,20,30,40), zero handles and FlyoutDirection.Down.
                        if (args.Length != 9)
                            return;

                        string HashID;
                        Rectangle Bounds;
                        IntPtr WindowToFollow;
                        IntPtr ParentWindow;

                        Tray.FlyoutDirection Direction;

                        try
                        {
                            HashID = args[1];

                            Bounds = new Rectangle(
                                int.Parse(args[2]),
                                int.Parse(args[3]),
                                int.Parse(args[4]),
                                int.Parse(args[5]));

                            // The handles arrive as decimal integers. A value that does not fit in
                            // int makes int.Parse throw, and the catch below then drops the
                            // command.
                            WindowToFollow = (IntPtr)int.Parse(args[6]);
                            ParentWindow = (IntPtr)int.Parse(args[7]);

                            // The integer is cast to the enum without a range check. Up=0, Down=1,
                            // Right=2, Left=3.
                            Direction = (Tray.FlyoutDirection)int.Parse(args[8]);
                        }
                        catch
                        {
                            return;
                        }

                        TrayManager.OpenTaskTray(Bounds, Direction, ParentWindow, WindowToFollow, HashID);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returning true lets the form be shown without taking focus from the active window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Server
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "Server";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }
    }
}
