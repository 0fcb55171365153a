using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace KyCommon
{
    /// <summary>Əsas pəncərə: başlıq (ad, alt başlıq, "Haqqında"), gövdə və status sətri.</summary>
    public class KyForm : Form
    {
        private readonly Label _status = new Label();

        /// <summary>Set before the window is shown: it then calls PrepareShot, saves itself to this PNG and closes.</summary>
        public string Shot;

        public KyForm(string title, string subtitle, string about)
        {
            Text = title; Size = new Size(1180, 720); StartPosition = FormStartPosition.CenterScreen; BackColor = Ky.Back;

            var head = new Panel { Dock = DockStyle.Top, Height = 58, BackColor = Color.White, Padding = new Padding(0, 14, 12, 14) };
            head.Controls.Add(new Label { Text = title, AutoSize = true, Location = new Point(12, 6), ForeColor = Ky.Dark,
                Font = new Font(Ky.UiBold.FontFamily, 14f, FontStyle.Bold) });
            head.Controls.Add(new Label { Text = subtitle, AutoSize = true, Location = new Point(14, 36), ForeColor = Ky.Gray });
            var btn = Ky.Btn("Haqqında", false, (s, e) => MessageBox.Show(this, about, title, MessageBoxButtons.OK, MessageBoxIcon.Information));
            btn.Dock = DockStyle.Right;
            head.Controls.Add(btn);

            _status.Dock = DockStyle.Bottom; _status.Height = 24; _status.Padding = new Padding(10, 4, 0, 0);
            _status.ForeColor = Ky.Dark; _status.BackColor = Color.White;

            Body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(10, 4, 10, 8) };
            // The Fill body goes first so that the header and the status line are docked before it.
            Controls.Add(Body); Controls.Add(_status); Controls.Add(head);
        }

        protected Panel Body { get; }

        public string Status { get { return _status.Text; } set { _status.Text = value; } }

        /// <summary>Pəncərəni ekran görüntüsü üçün hazırlayır (məs. nümunə məlumatla).</summary>
        protected virtual void PrepareShot() { }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (Shot == null) return;
            PrepareShot();
            // DrawToBitmap gives an empty form under Mono, so the window is copied from the screen
            // once it has had time to paint.
            var t = new Timer { Interval = 700 };
            t.Tick += (s, a) =>
            {
                t.Stop();
                var r = RectangleToScreen(ClientRectangle);
                using (var bmp = new Bitmap(r.Width, r.Height))
                {
                    using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(r.Location, Point.Empty, r.Size);
                    bmp.Save(Shot, ImageFormat.Png);
                }
                Close();
            };
            t.Start();
        }
    }
}
