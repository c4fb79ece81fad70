/*
 * Shows a popup with one item for each qualifying top-level window owned by a process with the
 * given executable name. The constructor first gets the process IDs, then walks every top-level
 * window. Windows that pass the style filter and belong to one of those processes become TaskItem
 * controls. For iexplore.exe, each tab with a thumbnail window becomes its own item. With no
 * items, a close is queued; otherwise the form fades in. Every close request goes through
 * OnClosing, which cancels it, fades out, then closes for real, after which the application exits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ObjectDockTray.Controls;
using ObjectDockTray.Helpers;
using Jalmetro.Common.RenderPanels;

namespace ObjectDockTray
{
	public class AllinOneTaskTray : RenderedLayer
	{
		private const int WM_ACTIVATEAPP = 0x001C;
		private const uint GWL_STYLE = 0xFFFFFFF0;
		private const uint GWL_EXSTYLE = 0xFFFFFFEC;
		private const uint WS_EX_TOOLWINDOW = 0x00000080;
		private const uint WS_EX_APPWINDOW = 0x00040000;
		private const uint WS_CAPTION = 0x00C00000;
		private const uint WS_SYSMENU = 0x00080000;
		private const int GW_OWNER = 4;

		private string Taskname;
		private FlowLayoutPanel_MouseSeethrough flowLayoutPanel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Stays false until the fade-out callback runs, so OnClosing can tell a user or system
		/// close from the final close after the fade.
		/// </summary>
		private bool CanClose = false;

		public AllinOneTaskTray(string Taskname)
		{
			this.Taskname = Taskname;
			InitializeComponent();
			OpacityReal = 0;
			Location = new Point(0,0);

			// Removes the six placeholder labels added by InitializeComponent, so the count checks
			// below see only window items.
			this.flowLayoutPanel1.Controls.Clear();
			// gather window infos
			InitWindowList();

			// close if no window was found
			if (this.flowLayoutPanel1.Controls.Count == 0)
			{
				// The close is queued on a 10 ms timer tick, so it runs from the message loop
				// after the constructor has returned.
				var delayClose = new Timer();
				delayClose.Interval = 10;
				delayClose.Tick += (object sender, EventArgs e) =>
					{
						delayClose.Stop();
						this.Close();
					};
				delayClose.Start();
			}

			if (this.flowLayoutPanel1.Controls.Count != 0)
				FadeIn();
		}

		protected override void WndProc(ref Message m)
		{
			// WM_ACTIVATEAPP with a zero WParam means this application is being deactivated, so
			// focus moving to another app starts the fade-out close.
			if (m.Msg == WM_ACTIVATEAPP)
			{
				if (m.WParam == IntPtr.Zero) //handle losing of focus
					this.Close();
			}
			base.WndProc(ref m);
		}

		private void InitWindowList()
		{
			var OpenProcesses = GetOpenPIDs(Taskname);
			if (OpenProcesses.Count == 0)
				return;

			// The callback returns true in every case, so enumeration runs over all top-level
			// windows; a window is added only when it passes QualifyWindow and its PID is in the
			// list.
			Win32.EnumWindows((IntPtr hwnd, IntPtr lParam) =>
				{
					if (!QualifyWindow(hwnd))
						return true;
					if (!OpenProcesses.Contains(Win32.GetWindowProcessId(hwnd)))
						return true;
					AddWindow(hwnd);

					return true;
				}, IntPtr.Zero);
		}

		private void AddWindow(IntPtr hwnd)
		{
			// For iexplore.exe, each "Frame Tab" child becomes one item per tab thumbnail window
			// found by title. For example, three titled tabs with thumbnails give three items,
			// while none found gives one item for the frame itself.
			if (Taskname.ToLower() == "iexplore.exe")
			{
				var tabbedwindows = new List<IntPtr>();
				IntPtr frameTab = IntPtr.Zero;
				// Passing the previous match as the second argument continues the search after it,
				// so the loop visits each "Frame Tab" child until FindWindowEx returns zero.
				while ((frameTab = Win32.FindWindowEx(hwnd, frameTab, "Frame Tab", IntPtr.Zero)) != IntPtr.Zero)
				{
					var tabWindow = Win32.FindWindowEx(frameTab, IntPtr.Zero, "TabWindowClass", IntPtr.Zero);
					if (tabWindow != IntPtr.Zero)
					{
						string tabTitle = Win32.GetWindowText(tabWindow);
						if (tabTitle != "")
						{
							IntPtr tabbedwindow = Win32.FindWindow("TabThumbnailWindow", tabTitle);
							if (tabbedwindow != IntPtr.Zero)
							{
								tabbedwindows.Add(tabbedwindow);
							}
						}
					}
				}
				if (tabbedwindows.Count == 0)
					AddWindow_Base(hwnd);
				else
				{
					foreach (var tabbedwindow in tabbedwindows)
						AddWindow_Base(tabbedwindow);
				}
			}
			else
			{
				AddWindow_Base(hwnd);
			}
		}

		private void AddWindow_Base(IntPtr hwnd)
		{
			var item = new TaskItem();
			// The item is added to the panel before SetWindow binds it to the handle, and clicking
			// its thumbnail button closes the whole popup.
			this.flowLayoutPanel1.Controls.Add(item);
			item.ThumbnailButtonClicked += (object sender, EventArgs e) =>
				{
					this.Close();
				};
			item.SetWindow(hwnd);
		}

		/// <summary>
		/// The checks run in order and the first match decides. A tool window is rejected even with
		/// WS_EX_APPWINDOW, and an app window is accepted even if owned or parented.
		/// </summary>
		private static Boolean QualifyWindow(IntPtr hwnd)
		{
			// Must be visible
			if (!Win32.IsWindowVisible(hwnd)) return false;
			// Quit if tool window
			uint dwStyle = Win32.GetWindowLong(hwnd, GWL_EXSTYLE);
			if ((dwStyle & WS_EX_TOOLWINDOW) != 0) return false;
			// App windows always qualify
			if ((dwStyle & WS_EX_APPWINDOW) != 0) return true;
			// Quit if child or owned window
			if (Win32.GetParent(hwnd) != IntPtr.Zero) return false;
			if (Win32.GetWindow(hwnd, GW_OWNER) != IntPtr.Zero) return false;
			// Quit if neither caption nor system menu
			if ((Win32.GetWindowLong(hwnd, GWL_STYLE) & (WS_CAPTION)) == 0
			&& (Win32.GetWindowLong(hwnd, GWL_STYLE) &
				(WS_SYSMENU)) == 0) return false;
			return true;
		}


		private static List<int> GetOpenPIDs(string Taskname)
		{
			var OpenProcesses = new List<int>();

			try
			{
				// The name is lowercased and ".exe" is stripped, for example "IEXPLORE.EXE"
				// becomes "iexplore". Any exception leaves an empty list, which leads to an empty
				// popup that closes itself.
				var allProcesses = Process.GetProcessesByName(Taskname.ToLower().Replace(".exe", ""));
				foreach (var p in allProcesses)
				{
					if (p.Id == 0)
						continue;
					if (OpenProcesses.Contains(p.Id))
						continue;
					OpenProcesses.Add(p.Id);
				}
			}
			catch
			{
			}
			return OpenProcesses;
		}

		protected override void OnClosed(EventArgs e)
		{
			// Closing this form ends the whole application.
			Application.Exit();
			base.OnClosed(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (!CanClose)
			{
				// The first close is cancelled and replaced by a fade to opacity 0. The callback
				// sets CanClose and calls Close again, and this second close passes through.
				e.Cancel = true;
				MethodInvoker del = () =>
					{
						this.CanClose = true;
						this.Close();
					};
				this.Fade(Keys.Up, 0, del);
			}
			base.OnClosing(e);
		}


		#region Dispose / InitializeComponent
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The six labels are layout placeholders only. The constructor removes them, and the
		/// auto-sizing panel and form then shrink to fit the TaskItems.
		/// </summary>
		private void InitializeComponent()
		{
			this.flowLayoutPanel1 = new FlowLayoutPanel_MouseSeethrough();

			this.label5 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();

			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanel1.Controls.Add(label5);
			this.flowLayoutPanel1.Controls.Add(label2);
			this.flowLayoutPanel1.Controls.Add(label1);
			this.flowLayoutPanel1.Controls.Add(label6);
			this.flowLayoutPanel1.Controls.Add(label3);
			this.flowLayoutPanel1.Controls.Add(label4);
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
			this.flowLayoutPanel1.Size = new System.Drawing.Size(38, 102);
			this.flowLayoutPanel1.TabIndex = 0;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(0, 6);
			this.label5.Margin = new System.Windows.Forms.Padding(0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(38, 15);
			this.label5.TabIndex = 1;
			this.label5.Text = "label1";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(0, 21);
			this.label2.Margin = new System.Windows.Forms.Padding(0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 15);
			this.label2.TabIndex = 1;
			this.label2.Text = "label1";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(0, 36);
			this.label1.Margin = new System.Windows.Forms.Padding(0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 15);
			this.label1.TabIndex = 1;
			this.label1.Text = "label1";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(0, 51);
			this.label6.Margin = new System.Windows.Forms.Padding(0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(38, 15);
			this.label6.TabIndex = 1;
			this.label6.Text = "label1";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(0, 66);
			this.label3.Margin = new System.Windows.Forms.Padding(0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(38, 15);
			this.label3.TabIndex = 1;
			this.label3.Text = "label1";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(0, 81);
			this.label4.Margin = new System.Windows.Forms.Padding(0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(38, 15);
			this.label4.TabIndex = 1;
			this.label4.Text = "label1";
			// 
			// TaskTray
			//
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			AutoSize = true;
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			BackColor = System.Drawing.Color.White;
			ClientSize = new System.Drawing.Size(481, 408);
			Controls.Add(this.flowLayoutPanel1);
			Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			Name = "TaskTray";
			flowLayoutPanel1.ResumeLayout(false);
			flowLayoutPanel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
