/*
 * A window that takes JSON or CSV text from the left box, runs the operation picked by a button,
 * and writes the result or an error message to the right box while updating the status line. Every
 * JSON operation begins by parsing the trimmed input through ParseIn, and most exceptions end in
 * Fail, so the output box also shows errors. CSV is handled by hand: SplitCsv cuts the text into
 * records, GuessSep picks the separator from the header, ParseCsvLine splits the fields, and
 * InferValue types each field. The reverse direction flattens an array of objects with Scalar and
 * CsvEsc. Files are read and written as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using KyCommon;

namespace ObleRio.JsonCsvAlet
{
    /// <summary>Əsas pəncərə: formatlama, doğrulama, çevirmələr, JSONPath axtarışı.</summary>
    public class MainForm : KyForm
    {
        private const string AboutText =
            "JSON və CSV faylları ilə 1C-siz, oflayn işləmək üçün alətxana.\n\n" +
            "JSON-u CSV-yə (və əksinə) çevirin, JSON mətnini formatlayın (gözəl/sıx), " +
            "sintaksisini yoxlayın və JSONPath ifadəsi ilə içindən dəyər axtarın. " +
            "İnteqrasiya, REST API və Excel mübadiləsi ilə işləyəndə lazımdır.";

        /// <summary>
        /// _in is the source for every operation, and _out is overwritten by each one, including
        /// its error text; _path is read only by RunPath.
        /// </summary>
        private readonly TextBox _in = new TextBox();
        private readonly TextBox _out = new TextBox();
        private readonly TextBox _path = new TextBox();
        private readonly Label _hint = new Label();

        public MainForm()
            : base("JSON/CSV alətxanası", "Çevirmə · formatlama · doğrulama · JSONPath", AboutText)
        {
            var row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 44, WrapContents = false, Padding = new Padding(0, 6, 0, 4) };
            row.Controls.Add(Ky.Btn("Formatla", true, (s, e) => Format(true)));
            row.Controls.Add(Ky.Btn("Sıxışdır", false, (s, e) => Format(false)));
            row.Controls.Add(Ky.Btn("Doğrula", false, (s, e) => ValidateJson()));
            row.Controls.Add(Ky.Btn("JSON → CSV", false, (s, e) => JsonToCsv()));
            row.Controls.Add(Ky.Btn("CSV → JSON", false, (s, e) => CsvToJson()));
            row.Controls.Add(Ky.Btn("Fayldan aç...", false, (s, e) => Open()));
            row.Controls.Add(Ky.Btn("Nəticəni saxla...", false, (s, e) => Save()));
            row.Controls.Add(Ky.Btn("Nümunə", false, (s, e) => Demo()));

            var row2 = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 38, WrapContents = false, Padding = new Padding(0, 2, 0, 4) };
            row2.Controls.Add(new Label { Text = "JSONPath:", AutoSize = true, ForeColor = Ky.Gray, Margin = new Padding(0, 9, 4, 0) });
            _path.Width = 320; _path.Font = Ky.Mono; _path.Margin = new Padding(0, 5, 6, 0);
            _path.Text = "$.sənədlər[*].məbləğ";
            // Enter runs the query, and SuppressKeyPress keeps the key from reaching the text box
            // itself.
            _path.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { RunPath(); e.SuppressKeyPress = true; } };
            row2.Controls.Add(_path);
            row2.Controls.Add(Ky.Btn("Axtar", false, (s, e) => RunPath()));
            _hint.AutoSize = true; _hint.ForeColor = Ky.Gray; _hint.Margin = new Padding(10, 10, 0, 0);
            _hint.Text = "Nümunələr:  $.obyekt.sahə   ·   $.massiv[0]   ·   $.massiv[*].ad";
            row2.Controls.Add(_hint);

            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical, SplitterWidth = 6 };
            split.Panel1.Padding = new Padding(0, 2, 3, 0);
            split.Panel2.Padding = new Padding(3, 2, 0, 0);
            Style(_in, "Giriş (JSON və ya CSV)");
            Style(_out, "Nəticə");
            split.Panel1.Controls.Add(Titled(_in, "Giriş"));
            split.Panel2.Controls.Add(Titled(_out, "Nəticə"));

            // WinForms docks the last-added control first, so row takes the top edge, row2 sits
            // under it, and the Fill split gets the remaining area; adding them in another order
            // would change the layout.
            Body.Controls.Add(split);
            Body.Controls.Add(row2);
            Body.Controls.Add(row);

            // SplitterDistance throws when the value is outside the range the current width
            // allows; the exception is ignored so the default splitter position stays.
            try { split.SplitterDistance = 560; } catch { }
            Status = "JSON/CSV mətnini yapışdırın və ya faylı açın, sonra əməliyyat seçin.";
        }

        private static void Style(TextBox t, string ph)
        {
            t.Multiline = true; t.ScrollBars = ScrollBars.Both; t.WordWrap = false;
            t.Font = Ky.Mono; t.BorderStyle = BorderStyle.FixedSingle; t.Dock = DockStyle.Fill;
            t.BackColor = Color.White;
        }

        /// <summary>
        /// The label is added after the content control so that docking gives the label the top
        /// strip and the content fills the rest.
        /// </summary>
        private static Control Titled(Control c, string title)
        {
            var p = new Panel { Dock = DockStyle.Fill, BackColor = Ky.Back };
            var l = new Label { Text = title, Dock = DockStyle.Top, Height = 20, ForeColor = Ky.Dark, Font = Ky.UiBold };
            p.Controls.Add(c); p.Controls.Add(l);
            return p;
        }

        /// <summary>
        /// Empty input raises JsonException rather than a generic error, so ValidateJson reports it
        /// as a validation failure.
        /// </summary>
        private JVal ParseIn()
        {
            string s = _in.Text.Trim();
            if (s.Length == 0) throw new JsonException("Giriş sahəsi boşdur.");
            return JVal.Parse(s);
        }

        private void Format(bool pretty)
        {
            try
            {
                var v = ParseIn();
                _out.Text = v.ToJson(pretty);
                Status = pretty ? "Formatlandı (gözəl görünüş)." : "Sıxışdırıldı (bir sətir).";
            }
            catch (Exception ex) { Fail(ex); }
        }

        /// <summary>
        /// JsonException yields the validation message, while any other exception falls through to
        /// Fail.
        /// </summary>
        private void ValidateJson()
        {
            try
            {
                ParseIn();
                _out.Text = "✓ JSON düzgündür — sintaksis xətası tapılmadı.";
                Status = "Doğrulama uğurlu: JSON etibarlıdır.";
            }
            catch (JsonException ex)
            {
                _out.Text = "✗ JSON xətası:\r\n" + ex.Message;
                Status = "Doğrulama uğursuz.";
            }
            catch (Exception ex) { Fail(ex); }
        }

        /// <summary>JSON massivini CSV-yə çevirir. Sütunlar bütün elementlərdən birləşir; iç içə dəyərlər JSON kimi tək xanaya düşür.</summary>
        private void JsonToCsv()
        {
            try
            {
                // AsRowList returns null for scalars or for arrays holding any non-object element;
                // a single object becomes a one-row table.
                var arr = AsRowList(ParseIn());
                if (arr == null) { _out.Text = "CSV üçün JSON obyektlər massivi olmalıdır, məs: [ { \"ad\": \"...\" }, ... ]"; Status = "CSV-yə çevrilmədi."; return; }

                var cols = new List<string>();
                // Columns are collected in first-seen order across all objects, so a key that
                // appears only in a later object still gets its own column at the end.
                foreach (var o in arr) foreach (var kv in o.Items) if (!cols.Contains(kv.Key)) cols.Add(kv.Key);

                var sb = new StringBuilder();
                sb.Append(string.Join(";", cols.Select(CsvEsc))).Append("\r\n");
                foreach (var o in arr)
                {
                    // If an object repeats a key, the last value wins: {"a":1,"a":2} puts 2 in
                    // column a.
                    var map = o.Items.GroupBy(x => x.Key).ToDictionary(g => g.Key, g => g.Last().Value);
                    // A key missing from an object leaves an empty cell; nested arrays or objects
                    // become compact JSON through Scalar and are then escaped.
                    sb.Append(string.Join(";", cols.Select(c => map.TryGetValue(c, out var v) ? CsvEsc(Scalar(v)) : ""))).Append("\r\n");
                }
                _out.Text = sb.ToString();
                Status = arr.Count + " sətir, " + cols.Count + " sütun CSV-yə çevrildi.";
            }
            catch (Exception ex) { Fail(ex); }
        }

        private void CsvToJson()
        {
            try
            {
                var rows = SplitCsv(_in.Text);
                // SplitCsv returns no records only for empty text, and in that case the status
                // line is left unchanged.
                if (rows.Count < 1) { _out.Text = "CSV boşdur."; return; }
                // The separator is chosen from the header alone and is applied to every data row.
                char sep = GuessSep(rows[0]);
                var header = ParseCsvLine(rows[0], sep);
                var arr = new JArr();
                for (int r = 1; r < rows.Count; r++)
                {
                    if (rows[r].Trim().Length == 0) continue;
                    var vals = ParseCsvLine(rows[r], sep);
                    var o = new JObj();
                    // The header decides the columns: extra fields are dropped, and missing ones
                    // become empty strings, so header "a;b" with row "1" gives {"a":1,"b":""}.
                    for (int c = 0; c < header.Count; c++)
                        o.Items.Add(new KeyValuePair<string, JVal>(header[c], InferValue(c < vals.Count ? vals[c] : "")));
                    arr.Items.Add(o);
                }
                _out.Text = arr.ToJson(true);
                Status = arr.Items.Count + " sətir CSV → JSON massivinə çevrildi ('" + sep + "' ayırıcı).";
            }
            catch (Exception ex) { Fail(ex); }
        }

        private void RunPath()
        {
            try
            {
                var tokens = JPath.Eval(ParseIn(), _path.Text.Trim());
                if (tokens.Count == 0) { _out.Text = "Uyğun dəyər tapılmadı: " + _path.Text; Status = "0 nəticə."; return; }
                // A single scalar match is printed raw, with a string shown without quotes;
                // otherwise the matches are wrapped in an array, so one matched object still
                // appears inside [ ].
                if (tokens.Count == 1 && !(tokens[0] is JArr) && !(tokens[0] is JObj))
                    _out.Text = Scalar(tokens[0]);
                else
                {
                    var arr = new JArr();
                    arr.Items.AddRange(tokens);
                    _out.Text = arr.ToJson(true);
                }
                Status = tokens.Count + " nəticə tapıldı: " + _path.Text;
            }
            catch (Exception ex) { Fail(ex); }
        }

        private static List<JObj> AsRowList(JVal v)
        {
            // An empty array passes All, which yields an empty list and a CSV with only an empty
            // header line.
            if (v is JArr a && a.Items.All(x => x is JObj)) return a.Items.Cast<JObj>().ToList();
            if (v is JObj o) return new List<JObj> { o };   // tək obyekt — bir sətir
            return null;
        }

        /// <summary>
        /// Strings are unquoted, numbers keep their raw text so 980.00 stays "980.00", null becomes
        /// an empty cell, and arrays or objects become compact JSON.
        /// </summary>
        private static string Scalar(JVal v)
        {
            if (v is JStr s) return s.Value;
            if (v is JNum n) return n.Raw;
            if (v is JBool b) return b.Value ? "true" : "false";
            if (v is JNull) return "";
            return v.ToJson(false);
        }

        /// <summary>
        /// Only exact lower-case literals are converted, so "True" stays a string. A leading zero
        /// followed by a digit keeps values like "0123" as text, while "0" and "0.5" still become
        /// numbers. A number must pass both JNum.IsJson and an invariant-culture double parse, and
        /// its raw text is kept.
        /// </summary>
        private static JVal InferValue(string s)
        {
            if (s.Length == 0) return new JStr("");
            if (s == "true") return new JBool(true);
            if (s == "false") return new JBool(false);
            if (s == "null") return JNull.Instance;
            // rəqəm kimi qəbul et (baş sıfır — məs. telefon kodu — istisna)
            if (!(s.Length > 1 && s[0] == '0' && char.IsDigit(s[1])) && JNum.IsJson(s) &&
                double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double d))
                return new JNum(s, d);
            return new JStr(s);
        }

        /// <summary>
        /// A field is quoted only when it contains the ';' separator, a quote or a line break, and
        /// inner quotes are doubled: a"b becomes "a""b".
        /// </summary>
        private static string CsvEsc(string s)
        {
            if (s.IndexOfAny(new[] { ';', '"', '\n', '\r' }) >= 0)
                return "\"" + s.Replace("\"", "\"\"") + "\"";
            return s;
        }

        /// <summary>CSV-ni sətirlərə bölür — dırnaqlanmış çoxsətirli xanalara hörmətlə.</summary>
        private static List<string> SplitCsv(string text)
        {
            // Each quote toggles inQ and is kept in the record for ParseCsvLine to interpret; a
            // doubled quote toggles twice and leaves the state unchanged. Line breaks inside
            // quotes stay in the record. CRLF, a lone CR and a lone LF each count as one break,
            // and a final record without a trailing break is added only if it is non-empty.
            var lines = new List<string>();
            var cur = new StringBuilder();
            bool inQ = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '"') { inQ = !inQ; cur.Append(ch); }
                else if ((ch == '\n' || ch == '\r') && !inQ)
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;   // CRLF
                    lines.Add(cur.ToString()); cur.Clear();
                }
                else cur.Append(ch);
            }
            if (cur.Length > 0) lines.Add(cur.ToString());
            return lines;
        }

        /// <summary>Başlıqdakı tez-tez rast gəlinən ayırıcı: ; üstünlük verilir.</summary>
        private static char GuessSep(string header)
        {
            // Tab wins if it is at least as frequent as each other candidate and occurs at all.
            // Otherwise comma wins only if it is strictly more frequent than semicolon, so "a,b;c"
            // (one of each) and a header with neither both give ';'.
            int sc = header.Count(c => c == ';'), co = header.Count(c => c == ','), tb = header.Count(c => c == '\t');
            if (tb >= sc && tb >= co && tb > 0) return '\t';
            return co > sc ? ',' : ';';
        }

        /// <summary>
        /// A quote opens quoted mode anywhere in a field. Inside quotes, a separator is kept, ""
        /// gives a literal quote, and a single quote closes the mode. The last field is always
        /// added, so "a;" gives ["a",""] and an empty line gives one empty field.
        /// </summary>
        private static List<string> ParseCsvLine(string line, char sep)
        {
            var list = new List<string>();
            var cur = new StringBuilder();
            bool inQ = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (inQ)
                {
                    if (ch == '"') { if (i + 1 < line.Length && line[i + 1] == '"') { cur.Append('"'); i++; } else inQ = false; }
                    else cur.Append(ch);
                }
                else if (ch == '"') inQ = true;
                else if (ch == sep) { list.Add(cur.ToString()); cur.Clear(); }
                else cur.Append(ch);
            }
            list.Add(cur.ToString());
            return list;
        }

        private void Open()
        {
            // Read errors go to a message box through Ky.Error, not to the output box.
            using (var ofd = new OpenFileDialog { Filter = "JSON/CSV (*.json;*.csv;*.txt)|*.json;*.csv;*.txt|Bütün fayllar (*.*)|*.*" })
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    try { _in.Text = File.ReadAllText(ofd.FileName, DetectEnc(ofd.FileName)); Status = "Açıldı: " + ofd.FileName; }
                    catch (Exception ex) { Ky.Error(this, ex, "Fayl açılmadı"); }
                }
        }

        /// <summary>UTF-8 BOM görsə onu saxlayırıq, əks halda UTF-8.</summary>
        private static Encoding DetectEnc(string path)
        {
            // If the file is shorter than three bytes, the remaining bytes stay zero and cannot
            // match the UTF-8 BOM EF BB BF; both branches decode as UTF-8.
            var b = new byte[3];
            using (var fs = File.OpenRead(path)) fs.Read(b, 0, 3);
            if (b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return new UTF8Encoding(true);
            return Encoding.UTF8;
        }

        private void Save()
        {
            if (_out.Text.Length == 0) { Ky.Info(this, "Saxlanılacaq nəticə yoxdur."); return; }
            // This only preselects the dialog filter: output that contains ';' and does not start
            // with { or [ is treated as CSV, and FilterIndex 2 is CSV because the index is
            // 1-based.
            bool isCsv = _out.Text.Contains(";") && !_out.Text.TrimStart().StartsWith("{") && !_out.Text.TrimStart().StartsWith("[");
            using (var sfd = new SaveFileDialog { Filter = "JSON (*.json)|*.json|CSV (*.csv)|*.csv|Mətn (*.txt)|*.txt",
                FilterIndex = isCsv ? 2 : 1 })
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    // Every save is written as UTF-8 with a BOM, whatever filter was chosen.
                    try { File.WriteAllText(sfd.FileName, _out.Text, new UTF8Encoding(true)); Status = "Saxlanıldı: " + sfd.FileName; }
                    catch (Exception ex) { Ky.Error(this, ex, "Saxlanmadı"); }
                }
        }

        /// <summary>
        /// The exception message appears in both the output box and the status line.
        /// </summary>
        private void Fail(Exception ex) { _out.Text = "✗ Xəta:\r\n" + ex.Message; Status = "Xəta: " + ex.Message; }

        private void Demo()
        {
            _in.Text =
                "[\n" +
                "  { \"nömrə\": \"AZ-0012\", \"tarix\": \"2026-02-14\", \"müştəri\": \"Günəş MMC\", \"məbləğ\": 1540.50, \"ödənildi\": true },\n" +
                "  { \"nömrə\": \"AZ-0013\", \"tarix\": \"2026-02-15\", \"müştəri\": \"Ulduz ASC\", \"məbləğ\": 980.00, \"ödənildi\": false },\n" +
                "  { \"nömrə\": \"AZ-0014\", \"tarix\": \"2026-02-15\", \"müştəri\": \"Rəvan Ticarət\", \"məbləğ\": 3215.75, \"ödənildi\": true }\n" +
                "]";
            _path.Text = "$[*].müştəri";
            // Format(true) puts a formatted copy in the output box, and its status text is then
            // replaced by the demo message.
            Format(true);
            Status = "Nümunə yükləndi: 3 satış sənədi. Düymələrlə çevirin və ya JSONPath ilə axtarın.";
        }

        /// <summary>
        /// Loads the demo, then leaves the CSV conversion of it in the output box.
        /// </summary>
        protected override void PrepareShot()
        {
            Demo();
            JsonToCsv();   // ekran görüntüsü üçün CSV-yə çevrilmiş cədvəli göstər
        }
    }
}
