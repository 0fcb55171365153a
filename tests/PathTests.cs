using System.Diagnostics;
using System.Drawing;
using System.IO;
using ObleRio.JsonCsvAlet;
using Xunit;

namespace JsonCsvAlet.Tests
{
    public class PathTests
    {
        [Fact]
        public void SearchFindsTheSampleCustomers()
        {
            using (var w = new Win())
            {
                w.Click("Nümunə");
                Assert.Equal("[\r\n  \"Günəş MMC\",\r\n  \"Ulduz ASC\",\r\n  \"Rəvan Ticarət\"\r\n]", w.Click("Axtar"));
                Assert.Equal("3 nəticə tapıldı: $[*].müştəri", w.Form.Status);
                w.Path = "$[1].məbləğ";
                Assert.Equal("980.00", w.Enter());
            }
        }

        [Fact]
        public void StepsDropBranchesThatFindNothing()
        {
            using (var w = new Win())
            {
                w.In = "{\"a\":[{\"b\":1},{\"c\":2},{\"b\":[3]}],\"o\":{\"x\":1,\"y\":\"z\"}}";
                w.Path = "$.a[*].b";
                Assert.Equal("[\r\n  1,\r\n  [\r\n    3\r\n  ]\r\n]", w.Click("Axtar"));
                w.Path = "$.o[*]";
                Assert.Equal("[\r\n  1,\r\n  \"z\"\r\n]", w.Click("Axtar"));
                w.Path = "$.a[3]";
                Assert.Equal("Uyğun dəyər tapılmadı: $.a[3]", w.Click("Axtar"));
                w.Path = "$.o.x.y";
                Assert.Equal("Uyğun dəyər tapılmadı: $.o.x.y", w.Click("Axtar"));
            }
        }

        [Theory]
        [InlineData("a.b", "'$' ilə başlamalıdır")]
        [InlineData("$.a[0", "'[' bağlanmayıb")]
        [InlineData("$.a[x]", "indeks rəqəm və ya * olmalıdır")]
        [InlineData("$..a", "sahə adı boşdur")]
        [InlineData("$a", "'.' və ya '[' gözlənilirdi")]
        public void BadPathIsAnError(string path, string error)
        {
            using (var w = new Win())
            {
                w.In = "{\"a\":[1]}";
                w.Path = path;
                string res = w.Click("Axtar");
                Assert.StartsWith("✗ Xəta:\r\nJSONPath", res);
                Assert.Contains(error, res);
            }
        }

        [Fact]
        public void ShotSavesTheWindow()
        {
            string png = Path.Combine(Path.GetTempPath(), "jsoncsv-shot.png");
            File.Delete(png);
            using (var p = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" --shot \"" + png + "\"") { UseShellExecute = false }))
            {
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
            using (var w = new Win())
            using (var bmp = new Bitmap(png))
                Assert.Equal(w.Form.ClientSize, bmp.Size);
        }
    }
}
