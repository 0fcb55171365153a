using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ObleRio.JsonCsvAlet
{
    /// <summary>JSON və ya JSONPath xətası; mətni istifadəçiyə göstərilir.</summary>
    public class JsonException : Exception
    {
        public JsonException(string message) : base(message) { }
    }

    /// <summary>JSON dəyəri: ciddi JSON oxunur, gözəl (2 boşluq) və ya sıx yazılır.</summary>
    public abstract class JVal
    {
        public static JVal Parse(string s)
        {
            var p = new JParser(s);
            var v = p.Value();
            if (!p.End()) throw p.Err("dəyərdən sonra artıq mətn var");
            return v;
        }

        public string ToJson(bool pretty)
        {
            var sb = new StringBuilder();
            Write(sb, pretty ? 0 : -1);
            return sb.ToString();
        }

        // depth is the indent level of pretty output, or -1 for compact output.
        internal abstract void Write(StringBuilder sb, int depth);

        internal static void WriteList(StringBuilder sb, int depth, char open, char close, int n, Action<int, int> item)
        {
            sb.Append(open);
            for (int i = 0; i < n; i++)
            {
                if (i > 0) sb.Append(',');
                if (depth >= 0) sb.Append("\r\n").Append(' ', depth * 2 + 2);
                item(i, depth < 0 ? -1 : depth + 1);
            }
            if (depth >= 0 && n > 0) sb.Append("\r\n").Append(' ', depth * 2);
            sb.Append(close);
        }
    }

    public class JObj : JVal
    {
        /// <summary>Üzvlər sırası ilə; təkrarlanan açarlar da saxlanılır.</summary>
        public List<KeyValuePair<string, JVal>> Items { get; } = new List<KeyValuePair<string, JVal>>();

        internal override void Write(StringBuilder sb, int depth)
        {
            WriteList(sb, depth, '{', '}', Items.Count, (i, d) =>
            {
                JStr.Quote(sb, Items[i].Key);
                sb.Append(depth < 0 ? ":" : ": ");
                Items[i].Value.Write(sb, d);
            });
        }
    }

    public class JArr : JVal
    {
        public List<JVal> Items { get; } = new List<JVal>();

        internal override void Write(StringBuilder sb, int depth) { WriteList(sb, depth, '[', ']', Items.Count, (i, d) => Items[i].Write(sb, d)); }
    }

    public class JStr : JVal
    {
        internal const string Escaped = "\"\\\b\f\n\r\t", Letters = "\"\\bfnrt";

        public JStr(string value) { Value = value; }

        public string Value { get; }

        internal override void Write(StringBuilder sb, int depth) { Quote(sb, Value); }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                int k = Escaped.IndexOf(c);
                if (k >= 0) sb.Append('\\').Append(Letters[k]);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }
    }

    public class JNum : JVal
    {
        internal static readonly Regex Pattern = new Regex(@"\G-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?");

        /// <summary>raw is the number's own text, written back as it is (1540.50 stays 1540.50).</summary>
        public JNum(string raw, double value) { Raw = raw; Value = value; }

        public string Raw { get; }
        public double Value { get; }

        /// <summary>True when the whole text is a JSON number.</summary>
        internal static bool IsJson(string s) { var m = Pattern.Match(s); return m.Success && m.Length == s.Length; }

        internal override void Write(StringBuilder sb, int depth) { sb.Append(Raw); }
    }

    public class JBool : JVal
    {
        public JBool(bool value) { Value = value; }

        public bool Value { get; }

        internal override void Write(StringBuilder sb, int depth) { sb.Append(Value ? "true" : "false"); }
    }

    public class JNull : JVal
    {
        public static readonly JNull Instance = new JNull();

        private JNull() { }

        internal override void Write(StringBuilder sb, int depth) { sb.Append("null"); }
    }

    /// <summary>Ciddi JSON oxuyucusu; hər xəta sətir və sütunu, nə gözlənildiyini deyir.</summary>
    internal class JParser
    {
        private readonly string _s;
        private int _i;

        public JParser(string s) { _s = s; }

        public bool End() { Ws(); return _i >= _s.Length; }

        public JsonException Err(string what)
        {
            int line = 1, col = 1;
            for (int k = 0; k < _i; k++) if (_s[k] == '\n') { line++; col = 1; } else col++;
            string found = _i < _s.Length ? "'" + _s[_i] + "'" : "mətnin sonu";
            return new JsonException("Sətir " + line + ", sütun " + col + ": " + what + " (tapıldı: " + found + ").");
        }

        public JVal Value()
        {
            if (End()) throw Err("dəyər gözlənilirdi");
            char c = _s[_i];
            if (c == '{') return Obj();
            if (c == '[') return Arr();
            if (c == '"') return new JStr(Str());
            if (Word("true")) return new JBool(true);
            if (Word("false")) return new JBool(false);
            if (Word("null")) return JNull.Instance;
            var m = JNum.Pattern.Match(_s, _i);
            if (!m.Success) throw Err("dəyər gözlənilirdi");
            _i += m.Length;
            // Only an exponent out of double's range fails here; the text itself stays exact.
            if (!double.TryParse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) d = c == '-' ? double.NegativeInfinity : double.PositiveInfinity;
            return new JNum(m.Value, d);
        }

        private JObj Obj()
        {
            var o = new JObj();
            _i++;
            Ws();
            if (Eat('}')) return o;
            do
            {
                Ws();
                if (_i >= _s.Length || _s[_i] != '"') throw Err("dırnaqlı açar adı gözlənilirdi");
                string k = Str();
                Ws();
                if (!Eat(':')) throw Err("':' gözlənilirdi");
                o.Items.Add(new KeyValuePair<string, JVal>(k, Value()));
                Ws();
            } while (Eat(','));
            if (!Eat('}')) throw Err("',' və ya '}' gözlənilirdi");
            return o;
        }

        private JArr Arr()
        {
            var a = new JArr();
            _i++;
            Ws();
            if (Eat(']')) return a;
            do { a.Items.Add(Value()); Ws(); } while (Eat(','));
            if (!Eat(']')) throw Err("',' və ya ']' gözlənilirdi");
            return a;
        }

        private string Str()
        {
            var sb = new StringBuilder();
            _i++;
            while (true)
            {
                if (_i >= _s.Length) throw Err("bağlayan dırnaq gözlənilirdi");
                char c = _s[_i];
                if (c == '"') { _i++; return sb.ToString(); }
                if (c < ' ') throw Err("dırnaq içində idarəedici simvol ola bilməz");
                _i++;
                if (c != '\\') { sb.Append(c); continue; }
                int k = _i < _s.Length ? JStr.Letters.IndexOf(_s[_i]) : -1;
                if (k >= 0) { sb.Append(JStr.Escaped[k]); _i++; }
                else if (_i < _s.Length && _s[_i] == '/') { sb.Append('/'); _i++; }
                else if (_i + 5 <= _s.Length && _s[_i] == 'u' &&
                    int.TryParse(_s.Substring(_i + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int u)) { sb.Append((char)u); _i += 5; }
                else throw Err("yanlış escape ardıcıllığı");
            }
        }

        private void Ws() { while (_i < _s.Length && " \t\r\n".IndexOf(_s[_i]) >= 0) _i++; }

        private bool Eat(char c) { if (_i < _s.Length && _s[_i] == c) { _i++; return true; } return false; }

        private bool Word(string w) { if (string.CompareOrdinal(_s, _i, w, 0, w.Length) != 0) return false; _i += w.Length; return true; }
    }
}
