/*
 * Hosts one TaskItem for a single window handle in a RenderedLayer that is excluded from peek and
 * sized to the item. It starts fully transparent (OpacityReal 0), centered on screen, and is
 * rendered once. The item's thumbnail-button click is re-raised as this layer's own event, with
 * the layer as the sender.
 */
using System;
using Jalmetro.Common.RenderPanels;
using System.Windows.Forms;
using ObjectDockTray.Controls;
using System.Drawing;
using ObjectDockTray.Helpers;

namespace ObjectDockTray
{
    public partial class TaskTrayItem : RenderedLayer
    {
        private string Taskname;
        private IntPtr hwnd;

        public TaskTrayItem(string Taskname, IntPtr hwnd)
        {
            this.Taskname = Taskname;
            this.hwnd = hwnd;
            // Reading Handle here creates the window handle before InitializeComponent runs.
            DWMThumbnail.ExcludeWindowFromAeroPeek(this.Handle, true);
            InitializeComponent();
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Size = taskItem1.Size;
            this.OpacityReal = 0;
            this.CenterOnScreen();
            taskItem1.SetWindow(hwnd);
            taskItem1.ThumbnailButtonClicked += delegate
            {
                if (ThumbnailButtonClicked != null)
                    ThumbnailButtonClicked(this, new EventArgs());
            };
            this.Render();

        }

        /// <summary>
        /// Returning true lets the layer be shown without taking focus from the active window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        public event EventHandler ThumbnailButtonClicked;
    }
}
