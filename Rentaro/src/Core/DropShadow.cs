using System;
using System.Drawing;
using System.Windows.Forms;

namespace Core
{
    /// <summary>
    /// Gives a borderless form a drop shadow in managed code: a dark, semi-transparent borderless
    /// form kept a few pixels down-right behind it as it shows, moves, resizes, hides and closes.
    /// </summary>
    public class DropShadow
    {
        /// <summary>
        /// How far down and right of the form the shadow lies, in pixels.
        /// </summary>
        private const int Offset = 6;

        /// <summary>
        /// Attaches a shadow to the form before it shows.
        /// </summary>
        /// <param name="form">The borderless form.</param>
        public void ApplyShadows(Form form)
        {
            ShadowForm shadow = new ShadowForm();
            EventHandler follow = (sender, e) => shadow.Bounds = new Rectangle(form.Left + Offset, form.Top + Offset, form.Width, form.Height);
            form.Move += follow;
            form.Resize += follow;
            form.VisibleChanged += (sender, e) =>
            {
                if (!form.Visible)
                {
                    shadow.Hide();
                    return;
                }
                follow(sender, e);
                // Shown once the form's own window is up, the shadow is then put back behind it.
                form.BeginInvoke(new MethodInvoker(() =>
                {
                    shadow.Show();
                    form.BringToFront();
                }));
            };
            form.FormClosed += (sender, e) => shadow.Close();
        }

        /// <summary>
        /// The shadow itself: takes no focus and has no taskbar entry.
        /// </summary>
        private class ShadowForm : Form
        {
            public ShadowForm()
            {
                FormBorderStyle = FormBorderStyle.None;
                BackColor = Color.Black;
                Opacity = 0.3;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
            }

            protected override bool ShowWithoutActivation => true;
        }
    }
}
