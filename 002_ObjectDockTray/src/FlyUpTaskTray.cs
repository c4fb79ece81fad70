using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using Jalmetro.Common;


using ObjectDockTray.Helpers;


namespace ObjectDockTray {
	/// <summary>
	/// The flyup tray that appears when you hover over a running applicatino in your dock.
	/// </summary>
	public class FlyUpTaskTray : Form {
		const int ItemSpacing = -17;
		string Taskname;

		Rectangle BoundsOfSource; 		//-- The location of the main taskTray icon in the dock... the little guy before you move your mouse over him.

		IntPtr WindowToFollow;				//-- Handle of the window to follow... if the taskTray is initialized with that param. (default is NULL)
		
		FlyoutDirection Direction;

		List<TaskTrayItem> Tasks = new List<TaskTrayItem>();
		Rectangle BoundsOfTray;
		Rectangle BoundsOfTrayMouseZone;		//-- A little larger than BoundsOfTray... to include our icon.

		bool TasksFinishedShowing;
		bool IsHiding;



		/// <summary>
		/// The side from which this tray will open.
		/// </summary>
		enum FlyoutDirection {
			Up,
			Down,
			Right,
			Left
		}
		
		public FlyUpTaskTray(string Taskname, Rectangle BoundsOfSourceNew, IntPtr WindowToFollow, int Direction) {
			InitializeComponent();

			this.Taskname = Taskname;

			this.WindowToFollow = WindowToFollow;
			this.Direction = (FlyoutDirection)Direction;
			
			BoundsOfSource = BoundsOfSourceNew;

			//-- Move ourselves off screen so we don't see the resizing, etc.
			this.Bounds = new Rectangle(-1000, -1000, 1, 1);

			//-- don't include in Aero flip3d list.
			DWMThumbnail.ExcludeWindowFromAeroPeek (this.Handle, true);

			// This raises the priority of the whole process, not just of this tray.
			Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal;


			//-- Init task list.
			InitWindowList();
			

			//-- Close thyself young whipper-snapper, if you dont' find any Tasks to Show!
			if (Tasks.Count == 0) {
				Timer delayClose = new Timer();
				delayClose.Interval = 10;
				delayClose.Tick += (object b, EventArgs e) => {
					delayClose.Stop ();
					Close();
				};
				delayClose.Start ();
			}


			//-- Swing it into format.
			ArrangeTasks();


			//-- Make the taskTray follow the dock (if that option was given)...
			if (this.WindowToFollow != IntPtr.Zero) {
				ThreadBasedTimer followTimer = new ThreadBasedTimer();
				followTimer.Interval = 10;
				followTimer.Tick += (object b, EventArgs e) => {
					try {
						// The timer runs on its own thread, so it has to check for disposal itself
						// and stop its own ticks.
						if (this.IsDisposed) {
							followTimer.Stop ();
							return;
						}
					
					
						try {
							if (this.IsDisposed) {
								followTimer.Stop ();
								return;
							}
						
						
							//-- Get boundaries of the to-follow window (a dock presumably)
							Win32.RECT rectWindow = new Win32.RECT();
							Win32.GetWindowRect (this.WindowToFollow, ref rectWindow);

							
							//-- Just make sure the to-follow window is visible and something we can work with.
							if (rectWindow.Left == rectWindow.Right) {
								followTimer.Stop();
								return;
							}
														
							//-- follow along, on the UI thread that reads these bounds.
							this.Invoke((MethodInvoker)(() => {
								BoundsOfSource.X = rectWindow.Left;
								BoundsOfSource.Width = rectWindow.Right - rectWindow.Left;
								
								BoundsOfSource.Y = rectWindow.Top;
								BoundsOfSource.Height = rectWindow.Bottom - rectWindow.Top;

								this.UpdateBoundsOfTray();
							}));

							//-- Make the individual icons move, using invoke so we can touch
							//   the UI thread.
							MethodInvoker MoveToNewPos = null;
							TaskTrayItem item = null;

							foreach (TaskTrayItem current in this.Tasks) {
								item = current;
								if (!item.IsDisposed) {
									if(item.Left != this.BoundsOfTray.Left) {
										// The lambda captures the shared variable item, so it
										// moves whichever entry item holds at the moment Invoke
										// runs; Invoke waits for it before the loop moves on.
										if (MoveToNewPos == null) MoveToNewPos = () => item.Left = this.BoundsOfTray.Left;
										this.Invoke (MoveToNewPos);
										item.UpdatePositionOnly();
									}
								}
							}
						} catch {
						}
					} catch {}
				};
				followTimer.Start ();
			}


			ShowTasks();

			
			//-- Close if mouse goes away.
			Timer mouseAway = new Timer();
			mouseAway.Interval = 100;
			mouseAway.Tick += (object b, EventArgs e) => {
				try {
					if (this.IsDisposed) {
						mouseAway.Stop();
						return;
					}

					// While the zone is still empty the bounds have not been computed, so the tray
					// must not close yet.
					if (this.BoundsOfTrayMouseZone.IsEmpty) return;
					if (this.BoundsOfTrayMouseZone.Contains(MousePosition)) return;

					//-- Don't close if they don't even see the tray yet. Just constantly reloop until
					//   we have it displayed and then we'll start to close it... otherwise we'd just
					//   constantly ignore the closing function.
					if (!this.TasksFinishedShowing) return;

					mouseAway.Stop (); HideTasks();
				} catch {}
			};
			mouseAway.Start();
			
		}




		//-- Position Items within this form and update the form bounds. Call whenever you change anything.
		void ArrangeTasks() {
			this.UpdateBoundsOfTray();
			
			int Position = this.BoundsOfTray.Y;

			foreach (TaskTrayItem item in this.Tasks) {
				item.Left = this.BoundsOfTray.X;
				item.Top = Position;
				
				Position += item.Height + ItemSpacing;
			}
		}

		public void UpdateBoundsOfTray() {
			Size S = new Size();
			foreach (TaskTrayItem item in this.Tasks) {
				S.Height += item.Height;
				S.Width = Math.Max(S.Width, item.Width);
				
				// The first item adds no spacing; each later item overlaps the one before by 17
				// pixels, so three 60-pixel items give a height of 60 + 43 + 43 = 146.
				if (item != this.Tasks [0]) S.Height += ItemSpacing;
			}

			// Only the Up direction sets BoundsOfTray; for Down, Right and Left it keeps its
			// previous value, which starts as an empty rectangle.
			if (this.Direction == FlyoutDirection.Up) this.BoundsOfTray = new Rectangle((this.BoundsOfSource.Left + this.BoundsOfSource.Right) / 2 - 60, this.BoundsOfSource.Top - S.Height + 50,   S.Width, S.Height);

			Rectangle NewMouseZone = this.BoundsOfTray;
			if (this.Direction == FlyoutDirection.Up) {
				NewMouseZone.X = this.BoundsOfSource.X;
				NewMouseZone.Width = this.BoundsOfSource.Width;
				
				// The zone is stretched 20 pixels above the tray so the pointer can overshoot the
				// top item briefly.
				NewMouseZone.Y -= 20;
				NewMouseZone.Height += 20;
			}

			// The mouse zone always includes the source icon, so moving from the icon onto the
			// tray does not close it.
			this.BoundsOfTrayMouseZone = Rectangle.Union (NewMouseZone, this.BoundsOfSource);
		}


		void ShowTasks() {
			List<TaskTrayItem> TasksToShow = new List<TaskTrayItem>();
			foreach (TaskTrayItem t in this.Tasks) TasksToShow.Add (t);
			
			
			ThreadBasedTimer delay = new ThreadBasedTimer();
			delay.Interval = 25;
			delay.Tick += (object b, EventArgs e) => {
				//-- Return early if we're currently hiding... showing things here can
				//   block... and then the click registers after we've hidden... and we
				//   dont' know that we're opposing anymore...
				if (TasksToShow.Count == 0 || IsHiding == true) {
					delay.Stop ();
					return;
				}

				//-- Make our first one fadein, but also make it make us aware that we're done showing icons...
				if (TasksToShow.Count == 1) TasksToShow [TasksToShow.Count - 1].FadeIn (()=>{this.TasksFinishedShowing = true;});
				else TasksToShow [TasksToShow.Count - 1].FadeIn();
				
				TasksToShow [TasksToShow.Count - 1].Render ();
				
				TasksToShow.RemoveAt (TasksToShow.Count - 1);
				// Each step waits three quarters as long as the last: 25, 18, 13, 9, 6 ms, so the
				// cascade speeds up as it goes.
				delay.Interval = delay.Interval * 3 / 4;
			};
			delay.Start();
			
		}

		void HideTasks () {
			List<TaskTrayItem> TasksToHide = new List<TaskTrayItem>();
			IsHiding = true;
			foreach (TaskTrayItem t in this.Tasks) TasksToHide.Add (t);
						
			ThreadBasedTimer delay = new ThreadBasedTimer();
			delay.Interval = 25;

			delay.Tick += (object b, EventArgs e) => {
				MethodInvoker RemoveOwner=null;
				MethodInvoker AnimateOut=null;
				MethodInvoker CloseMe=null;
			
				try {
					if (TasksToHide.Count == 0) {
						delay.Stop ();
						return;
					}

					//-- Remove our ownership of this window so
					//   it doesn't fade out with our other windows.
					try {
						TaskTrayItem item = TasksToHide [0];
						// The lambda reads TasksToHide[0] when invoked rather than capturing item,
						// so it depends on running before RemoveAt below.
						if (RemoveOwner == null) RemoveOwner = () => TasksToHide [0].Owner = null;

						item.Invoke (RemoveOwner);
					} catch {}

					// On the last entry the tray itself is closed, which in OnClosed releases the
					// global atoms.
					if (TasksToHide.Count == 1) {
						try {
							TaskTrayItem item = TasksToHide [0];
							if (AnimateOut == null) AnimateOut = () => {TasksToHide [0].FadeOutAndClose (()=>{});};
								
							item.Invoke (AnimateOut);
						} catch {}
						
						try {
							if (CloseMe == null) CloseMe = () => this.Close ();
							this.Invoke (CloseMe);
						} catch {}
					} else TasksToHide [0].FadeOutAndClose();
					
					TasksToHide [0].Render ();
					// Entries are hidden first to last, the reverse of the order they were shown
					// in.
					TasksToHide.RemoveAt (0);
					delay.Interval = delay.Interval * 3 / 4;
				} catch {
				}
			};
			delay.Start();
		}

		
		/// <summary>
		/// WM_ACTIVATEAPP with a WParam of zero means this application is losing activation, so the
		/// tray hides.
		/// </summary>
		const int WM_ACTIVATEAPP = 0x001C;
		protected override void WndProc (ref Message m) {
			if (m.Msg == WM_ACTIVATEAPP) {
				if (m.WParam == IntPtr.Zero) {
					HideTasks();
				}
			}
			
			base.WndProc (ref m);
		}

		protected override void OnClosed(EventArgs e) {
			// These atoms are the global markers for a tray being shown; deleting them on close
			// lets a new tray open.
			Win32.GlobalKillAtom("AppListShowing_" + this.Taskname);
			Win32.GlobalKillAtom("AppListShowing_ANY");
			base.OnClosed (e);
		}
		
		/// <summary>
		/// The tray is shown without taking focus from the window the user is working in.
		/// </summary>
		protected override bool ShowWithoutActivation {
			get {return true;}
		}




		void InitWindowList() {
			List<int> OpenProcesses = GetOpenPIDs(this.Taskname);
			
			// With no running process the window enumeration is skipped and Tasks stays empty,
			// which makes the constructor close the form.
			if (OpenProcesses.Count == 0) return;
			
			
			Win32.EnumWindows(delegate (IntPtr hwnd, IntPtr lParam) {
				if (!QualifyWindow(hwnd)) return true;
				
				
				if (!OpenProcesses.Contains(Win32.GetWindowProcessId(hwnd))) return true;

				this.AddWindow (hwnd);
				
				return true;
			}, IntPtr.Zero);
		}

		void AddWindow(IntPtr hwnd) {
			
			if (this.Taskname.ToLower () == "iexplore.exe") {
				List<IntPtr> FoundThumbWindows = new List<IntPtr>();
				
				IntPtr frameTab = IntPtr.Zero;
				// Internet Explorer puts each tab under a "Frame Tab" child; the tab title is used
				// to find its matching thumbnail window.
				while ((frameTab = Win32.FindWindowEx (hwnd, frameTab, "Frame Tab", IntPtr.Zero)) != IntPtr.Zero) {
					IntPtr tabWindow = Win32.FindWindowEx (frameTab, IntPtr.Zero, "TabWindowClass", IntPtr.Zero);
					if (tabWindow != IntPtr.Zero) {
						string tabTitle = Win32.GetWindowText (tabWindow);
						if (tabTitle != "") {
							IntPtr thumbWindow = Win32.FindWindow ("TabThumbnailWindow", tabTitle);

							if (thumbWindow != IntPtr.Zero) FoundThumbWindows.Add (thumbWindow);
						}
					}
				}
				
				// If no tab thumbnails are found, the frame window itself is added.
				if (FoundThumbWindows.Count == 0)AddWindow_Base (hwnd);
				else {
					foreach (IntPtr t in FoundThumbWindows) AddWindow_Base (t);
				}
			} else {
				AddWindow_Base (hwnd);
			}
				
		}

		void AddWindow_Base(IntPtr hwnd){
			TaskTrayItem item = new TaskTrayItem(this.Taskname, hwnd);
			item.Owner = this;
			//-- A click switches to the window, so the flyup goes away as the other trays do.
			item.ThumbnailButtonClicked += (object b, EventArgs e) => HideTasks();
			this.Tasks.Add(item);
		}

		static bool QualifyWindow(IntPtr hwnd) {
			
			if (!Win32.IsWindowVisible(hwnd)) return false;
			UInt32 extendedStyle = Win32.GetWindowLong(hwnd, (uint)Win32.GetWindowLongIndex.GWL_EXSTYLE);
			




			if ((extendedStyle & (UInt32)Win32.Extended_Window_Styles.WS_EX_TOOLWINDOW) != 0) return false; // it's a toolWindow
			
			// An app window qualifies even if the owner and caption checks below would reject it.
			if ((extendedStyle & (UInt32)Win32.Extended_Window_Styles.WS_EX_APPWINDOW) != 0) return true; // it's prefered to be appwindow

			//owner test
			if (Win32.GetParent( hwnd) != IntPtr.Zero)	return false; // it has a owner , so it abelonges to the owner
			
			// GetWindow with GW_OWNER returns the owner; owned windows are listed under their
			// owner, not on their own.
			if (Win32.GetWindow(hwnd,Win32.GW_OWNER) != IntPtr.Zero) return false; //see above owner

			// A window needs a caption or a system menu to count as a top-level task.
			if (((Win32.GetWindowLong( hwnd, (uint)Win32.GetWindowLongIndex.GWL_STYLE) & (UInt32)Win32.Window_Styles.WS_CAPTION) == 0)  &&
			    ((Win32.GetWindowLong(hwnd,(uint)Win32.GetWindowLongIndex.GWL_STYLE) &(UInt32)Win32.Window_Styles.WS_SYSMENU)  == 0))
				return false;

			return true;
			
		}
		static List<int> GetOpenPIDs(string Taskname) {
			List<int> PID = new List<int>();
			
			try {
				// Process names take no extension, so a task name such as "notepad.exe" is looked
				// up as "notepad".
				foreach (Process p in Process.GetProcessesByName(Taskname.ToLower().Replace(".exe", ""))) {
					// PID 0 is skipped and duplicate IDs are dropped, so each process is matched
					// once.
					if (p.Id == 0) continue;

					if (PID.Contains(p.Id)) continue;
					
					PID.Add (p.Id);
				}
			} catch {}
			
			return PID;
		}



		#region Windows Form Designer generated code
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent() {
			this.SuspendLayout();
			//
			// TaskTray
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = Color.White;
			this.ClientSize = new System.Drawing.Size(0, 0);
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.Text = "";
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.Manual;
			this.MinimumSize = new Size(1, 1);
			this.Size = new Size(0, 0);
			this.Name = "TaskTray";
			this.ResumeLayout(false);

		}


		#endregion

	}
}
