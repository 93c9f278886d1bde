using System.Drawing;
using System.Windows.Forms;

namespace EvroFen
{
    /// <summary>
    /// Borderless window, centred on the screen, that shows a message over the popup background
    /// while a task runs.
    /// </summary>
    public class WaitPopup : Form
    {
        public WaitPopup(string message)
        {
            this.BackgroundImage = global::EvroFen.Properties.Resources.Popup;
            this.ClientSize = this.BackgroundImage.Size;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.Controls.Add(new Label
            {
                BackColor = Color.Transparent,
                Dock = DockStyle.Fill,
                Text = message,
                TextAlign = ContentAlignment.MiddleCenter
            });
        }
    }
}
