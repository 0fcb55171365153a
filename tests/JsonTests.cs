using Xunit;

namespace JsonCsvAlet.Tests
{
    public class JsonTests
    {
        private const string Doc = "{\"a\":[1,2.50,{\"b\":\"ə\\\"x\\n\\u0041\\/\\u0001\"}],\"c\":null,\"d\":{},\"e\":[],\"f\":true}";
        private const string Pretty = "{\r\n  \"a\": [\r\n    1,\r\n    2.50,\r\n    {\r\n      \"b\": \"ə\\\"x\\nA/\\u0001\"\r\n    }\r\n  ],\r\n" +
            "  \"c\": null,\r\n  \"d\": {},\r\n  \"e\": [],\r\n  \"f\": true\r\n}";

        [Fact]
        public void FormatIndentsByTwoSpaces()
        {
            using (var w = new Win())
            {
                w.In = Doc;
                Assert.Equal(Pretty, w.Click("Formatla"));
                Assert.Equal("Formatlandı (gözəl görünüş).", w.Form.Status);
            }
        }

        [Fact]
        public void CompactWritesOneLine()
        {
            using (var w = new Win())
            {
                w.In = Pretty.Replace("  ", "\t ");
                Assert.Equal(Doc.Replace("\\u0041\\/", "A/"), w.Click("Sıxışdır"));
            }
        }

        [Fact]
        public void ValidateSaysWhereAndWhat()
        {
            using (var w = new Win())
            {
                w.In = Doc;
                Assert.Equal("✓ JSON düzgündür — sintaksis xətası tapılmadı.", w.Click("Doğrula"));
                w.In = "{\n  \"a\": 1,\n  \"b\" 2\n}";
                Assert.Equal("✗ JSON xətası:\r\nSətir 3, sütun 7: ':' gözlənilirdi (tapıldı: '2').", w.Click("Doğrula"));
                Assert.Equal("Doğrulama uğursuz.", w.Form.Status);
                w.In = "  ";
                Assert.Equal("✗ JSON xətası:\r\nGiriş sahəsi boşdur.", w.Click("Doğrula"));
            }
        }

        [Theory]
        [InlineData("[1,]", "dəyər gözlənilirdi (tapıldı: ']')")]
        [InlineData("[", "dəyər gözlənilirdi (tapıldı: mətnin sonu)")]
        [InlineData("[1 2]", "',' və ya ']' gözlənilirdi (tapıldı: '2')")]
        [InlineData("{\"a\":1 \"b\":2}", "',' və ya '}' gözlənilirdi (tapıldı: '\"')")]
        [InlineData("{a:1}", "dırnaqlı açar adı gözlənilirdi (tapıldı: 'a')")]
        [InlineData("\"abc", "bağlayan dırnaq gözlənilirdi (tapıldı: mətnin sonu)")]
        [InlineData("\"a\tb\"", "dırnaq içində idarəedici simvol ola bilməz")]
        [InlineData("\"a\\qb\"", "yanlış escape ardıcıllığı (tapıldı: 'q')")]
        [InlineData("\"\\u12G4\"", "yanlış escape ardıcıllığı (tapıldı: 'u')")]
        [InlineData("01", "dəyərdən sonra artıq mətn var (tapıldı: '1')")]
        public void ParserRejectsBrokenJson(string json, string error)
        {
            using (var w = new Win())
            {
                w.In = json;
                Assert.Contains(error, w.Click("Doğrula"));
            }
        }

        [Fact]
        public void JsonToCsvJoinsColumnsAndQuotes()
        {
            using (var w = new Win())
            {
                w.In = "[{\"a\":1,\"b\":\"x;y\"},{\"b\":\"q\\\"r\",\"c\":{\"d\":[1,2]},\"a\":null}]";
                Assert.Equal("a;b;c\r\n1;\"x;y\";\r\n;\"q\"\"r\";\"{\"\"d\"\":[1,2]}\"\r\n", w.Click("JSON → CSV"));
                Assert.Equal("2 sətir, 3 sütun CSV-yə çevrildi.", w.Form.Status);
                w.In = "5";
                Assert.StartsWith("CSV üçün JSON obyektlər massivi olmalıdır", w.Click("JSON → CSV"));
            }
        }

        [Fact]
        public void CsvToJsonInfersValuesAndStaysValid()
        {
            using (var w = new Win())
            {
                w.In = "ad,kod,aktiv,qeyd,say\r\n\"Günəş, \"\"MMC\"\"\",012,true,null,2.5\r\n";
                Assert.Equal("[\r\n  {\r\n    \"ad\": \"Günəş, \\\"MMC\\\"\",\r\n    \"kod\": \"012\",\r\n    \"aktiv\": true,\r\n" +
                    "    \"qeyd\": null,\r\n    \"say\": 2.5\r\n  }\r\n]", w.Click("CSV → JSON"));
                Assert.Equal("1 sətir CSV → JSON massivinə çevrildi (',' ayırıcı).", w.Form.Status);
                w.In = "x;y;z;p;n\n1,5;(5);-3e2;+7;NaN\n";
                string json = w.Click("CSV → JSON");
                Assert.Contains("\"x\": \"1,5\",\r\n    \"y\": \"(5)\",\r\n    \"z\": -3e2,\r\n    \"p\": \"+7\",\r\n    \"n\": \"NaN\"", json);
                w.In = json;
                Assert.StartsWith("✓", w.Click("Doğrula"));
                w.In = "";
                Assert.Equal("CSV boşdur.", w.Click("CSV → JSON"));
            }
        }

        [Fact]
        public void SampleIsLoadedAndFormatted()
        {
            using (var w = new Win())
            {
                string json = w.Click("Nümunə");
                Assert.StartsWith("[\r\n  {\r\n    \"nömrə\": \"AZ-0012\",\r\n    \"tarix\": \"2026-02-14\",", json);
                Assert.Contains("\"məbləğ\": 1540.50,", json);
                Assert.StartsWith("Nümunə yükləndi", w.Form.Status);
            }
        }
    }
}
