using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObleRio.JsonCsvAlet;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JsonCsvAlet.Tests
{
    /// <summary>The real window, shown, driven as a user drives it.</summary>
    internal sealed class Win : IDisposable
    {
        public readonly MainForm Form = new MainForm();

        public Win() { Form.Show(); Application.DoEvents(); }

        // A text box is found by the label beside it: Giriş, Nəticə, JSONPath:.
        public TextBox Box(string label) { return All(Form).OfType<Label>().First(l => l.Text == label).Parent.Controls.OfType<TextBox>().First(); }

        public string In { set { Box("Giriş").Text = value; } }
        public string Path { set { Box("JSONPath:").Text = value; } }
        public string Out { get { return Box("Nəticə").Text; } }

        public string Click(string button) { All(Form).OfType<Button>().First(b => b.Text == button).PerformClick(); return Out; }

        public string Enter()
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Box("JSONPath:"), new object[] { new KeyEventArgs(Keys.Return) });
            return Out;
        }

        private static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }

        public void Dispose() { Form.Dispose(); }
    }
}
