using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ObleRio.JsonCsvAlet
{
    /// <summary>Sadə JSONPath: $, .ad, [n], [*].</summary>
    public static class JPath
    {
        /// <summary>Returns every value that the path reaches; a step that finds nothing drops its branch.</summary>
        public static List<JVal> Eval(JVal root, string path)
        {
            if (!path.StartsWith("$")) throw new JsonException("JSONPath '$' ilə başlamalıdır: " + path);
            var cur = new List<JVal> { root };
            int i = 1;
            while (i < path.Length)
            {
                var next = new List<JVal>();
                if (path[i] == '.')
                {
                    int from = ++i;
                    while (i < path.Length && path[i] != '.' && path[i] != '[') i++;
                    string name = path.Substring(from, i - from);
                    if (name.Length == 0) throw new JsonException("JSONPath: " + from + "-ci mövqedə sahə adı boşdur.");
                    foreach (var v in cur.OfType<JObj>()) next.AddRange(v.Items.Where(kv => kv.Key == name).Select(kv => kv.Value));
                }
                else if (path[i] == '[')
                {
                    int end = path.IndexOf(']', i);
                    if (end < 0) throw new JsonException("JSONPath: '[' bağlanmayıb.");
                    string idx = path.Substring(i + 1, end - i - 1);
                    i = end + 1;
                    if (idx == "*")
                        foreach (var v in cur)
                        {
                            if (v is JArr a) next.AddRange(a.Items);
                            else if (v is JObj o) next.AddRange(o.Items.Select(kv => kv.Value));
                        }
                    else if (int.TryParse(idx, NumberStyles.None, CultureInfo.InvariantCulture, out int n))
                        next.AddRange(cur.OfType<JArr>().Where(a => n < a.Items.Count).Select(a => a.Items[n]));
                    else throw new JsonException("JSONPath: indeks rəqəm və ya * olmalıdır: [" + idx + "]");
                }
                else throw new JsonException("JSONPath: " + (i + 1) + "-ci mövqedə '.' və ya '[' gözlənilirdi.");
                cur = next;
            }
            return cur;
        }
    }
}
