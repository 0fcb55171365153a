using System;
using System.Drawing;
using System.Windows.Forms;

namespace KyCommon
{
    /// <summary>Pəncərələr üçün ümumi rənglər, şriftlər, düymələr və mesaj qutuları.</summary>
    public static class Ky
    {
        public static readonly Color Gray = Color.FromArgb(108, 117, 125);
        public static readonly Color Back = Color.FromArgb(244, 246, 249);
        public static readonly Color Dark = Color.FromArgb(33, 37, 41);
        public static readonly Font Mono = new Font(FontFamily.GenericMonospace, 9.5f);
        public static readonly Font UiBold = new Font(Control.DefaultFont, FontStyle.Bold);

        /// <summary>Mətninə görə ölçülən düymə; əsas düymə rəngi ilə seçilir.</summary>
        public static Button Btn(string text, bool primary, EventHandler click)
        {
            var b = new Button { Text = text, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(6, 2, 6, 2), Margin = new Padding(0, 0, 6, 0), FlatStyle = FlatStyle.Flat, BackColor = Color.White };
            if (primary) { b.BackColor = Color.FromArgb(13, 110, 253); b.ForeColor = Color.White; b.Font = UiBold; }
            b.Click += click;
            return b;
        }

        public static void Error(IWin32Window owner, Exception ex, string caption)
        {
            MessageBox.Show(owner, ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Info(IWin32Window owner, string text)
        {
            MessageBox.Show(owner, text, "Məlumat", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
