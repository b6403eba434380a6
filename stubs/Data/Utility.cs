// Stands in for the missing framework: conversion, rounding, expression and runtime helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_MISPRO.Utility
{
    public enum DateTimeType { Date, DateTime }

    public enum T_XLYWMK { XSBJ = 100860000 }

    public enum AppBitType { T32, T64 }

    public static class AppRuntime
    {
        public static DateTime ServerNow { get { return MISproUtils.GetServerTime(); } }

        // Version number of the running framework, as an integer (major*10000 + minor*100 + build).
        public static int GtipsVerInt
        {
            get
            {
                Version v = typeof(AppRuntime).Assembly.GetName().Version;
                return v.Major * 10000 + v.Minor * 100 + Math.Max(v.Build, 0);
            }
        }

        public static AppBitType BitType { get { return IntPtr.Size == 4 ? AppBitType.T32 : AppBitType.T64; } }
    }

    public static class MISproUtils
    {
        /// <summary>The database server's clock.</summary>
        public static DateTime GetServerTime()
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add("select localtimestamp as NOW");
            return Convert.ToDateTime(db.OpenDataSet(sql).Tables[0].Rows[0][0]);
        }
    }

    public static class CMISproConvert
    {
        public static double StrToFloat(string s) { return StrToFloat(s, 0); }

        public static double StrToFloat(string s, double def)
        {
            double d;
            if (s != null && double.TryParse(s.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
                return d;
            return def;
        }

        public static int StrToInt(string s) { return StrToInt(s, 0); }

        public static int StrToInt(string s, int def)
        {
            int i;
            if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i;
            return def;
        }

        public static DateTime StrToDateTime(object o)
        {
            if (o is DateTime) return (DateTime)o;
            DateTime d;
            string s = o == null ? "" : o.ToString().Trim();
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            return DateTime.MinValue;
        }

        /// <summary>yyyy-MM-dd, or "" for an empty or unreadable value.</summary>
        public static string ConvertDate(object o)
        {
            if (o == null || o.ToString().Trim() == "") return "";
            DateTime d = StrToDateTime(o);
            return d == DateTime.MinValue ? "" : d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>yyyy-MM-dd HH:mm:ss, or "" for an empty or unreadable value.</summary>
        public static string ConvertTime(object o)
        {
            if (o == null || o.ToString().Trim() == "") return "";
            DateTime d = StrToDateTime(o);
            return d == DateTime.MinValue ? "" : d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Mnemonic code: the initial of each Chinese character's pinyin (found through the GB2312
        /// order of the characters), letters and digits kept upper-case, other characters dropped.
        /// </summary>
        public static string ConvertZJM(string s)
        {
            if (s == null) return "";
            var sb = new StringBuilder();
            Encoding gb = Encoding.GetEncoding(936);
            foreach (char c in s)
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c)) sb.Append(char.ToUpperInvariant(c));
                    continue;
                }
                byte[] b = gb.GetBytes(c.ToString());
                if (b.Length < 2) continue;
                int code = b[0] * 256 + b[1];
                for (int i = PinyinStarts.Length - 1; i >= 0; i--)
                {
                    if (code >= PinyinStarts[i])
                    {
                        if (code <= 0xD7F9) sb.Append(PinyinLetters[i]);
                        break;
                    }
                }
            }
            return sb.ToString();
        }

        // First GB2312 code of each initial among the level-1 characters (ordered by pinyin).
        private static readonly int[] PinyinStarts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1 };
        private static readonly string PinyinLetters = "ABCDEFGHJKLMNOPQRSTWXYZ";
    }

    public static class NumberUtils
    {
        /// <summary>Rounds half away from zero to the given decimals.</summary>
        public static double RoundX(double d, int decimals)
        {
            if (double.IsNaN(d) || double.IsInfinity(d)) return d;
            if (decimals > 15) decimals = 15;
            if (decimals < 0) decimals = 0;
            try
            {
                return (double)Math.Round((decimal)d, decimals, MidpointRounding.AwayFromZero);
            }
            catch (OverflowException)
            {
                return Math.Round(d, decimals, MidpointRounding.AwayFromZero);
            }
        }

        public static double RoundX(object o, int decimals)
        {
            return RoundX(o == null ? 0 : CMISproConvert.StrToFloat(o.ToString()), decimals);
        }
    }

    /// <summary>Evaluates arithmetic text: numbers, + - * /, parentheses, round/abs/ceiling/floor.</summary>
    public class gtExpression
    {
        private string s;
        private int pos;

        public double Evaluate(string expression)
        {
            s = (expression ?? "").Replace(" ", "");
            pos = 0;
            double v = ParseSum();
            if (pos != s.Length)
                throw new FormatException("Unexpected '" + s.Substring(pos) + "' in expression " + expression);
            return v;
        }

        private double ParseSum()
        {
            double v = ParseProduct();
            while (pos < s.Length && (s[pos] == '+' || s[pos] == '-'))
            {
                char op = s[pos++];
                double r = ParseProduct();
                v = op == '+' ? v + r : v - r;
            }
            return v;
        }

        private double ParseProduct()
        {
            double v = ParseUnary();
            while (pos < s.Length && (s[pos] == '*' || s[pos] == '/'))
            {
                char op = s[pos++];
                double r = ParseUnary();
                if (op == '/' && r == 0) throw new DivideByZeroException("Division by zero in expression");
                v = op == '*' ? v * r : v / r;
            }
            return v;
        }

        private double ParseUnary()
        {
            if (pos < s.Length && s[pos] == '-') { pos++; return -ParseUnary(); }
            if (pos < s.Length && s[pos] == '+') { pos++; return ParseUnary(); }
            return ParseAtom();
        }

        private double ParseAtom()
        {
            if (pos >= s.Length) throw new FormatException("Expression ends too early");
            if (s[pos] == '(')
            {
                pos++;
                double v = ParseSum();
                Expect(')');
                return v;
            }
            if (char.IsLetter(s[pos]))
            {
                int start = pos;
                while (pos < s.Length && char.IsLetter(s[pos])) pos++;
                string name = s.Substring(start, pos - start).ToLowerInvariant();
                Expect('(');
                var args = new List<double> { ParseSum() };
                while (pos < s.Length && s[pos] == ',') { pos++; args.Add(ParseSum()); }
                Expect(')');
                switch (name)
                {
                    case "round":
                    case "roundfix":
                        return NumberUtils.RoundX(args[0], args.Count > 1 ? (int)args[1] : 0);
                    case "abs": return Math.Abs(args[0]);
                    case "ceiling": return Math.Ceiling(args[0]);
                    case "floor": return Math.Floor(args[0]);
                }
                throw new FormatException("Unknown function " + name);
            }
            int st = pos;
            while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.')) pos++;
            if (pos < s.Length && (s[pos] == 'E' || s[pos] == 'e') && pos > st)
            {
                pos++;
                if (pos < s.Length && (s[pos] == '+' || s[pos] == '-')) pos++;
                while (pos < s.Length && char.IsDigit(s[pos])) pos++;
            }
            if (pos == st) throw new FormatException("Number expected at '" + s.Substring(st) + "'");
            return double.Parse(s.Substring(st, pos - st), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private void Expect(char c)
        {
            if (pos >= s.Length || s[pos] != c) throw new FormatException("'" + c + "' expected in expression");
            pos++;
        }
    }

    public static class JavaScriptConvert
    {
        public static T DeserializeObject<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>zlib-framed deflate (RFC 1950).</summary>
    public static class ZlibCompress
    {
        public static byte[] CompressBytes(byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteByte(0x78);
                ms.WriteByte(0x9C);
                using (var ds = new DeflateStream(ms, CompressionMode.Compress, true))
                    ds.Write(data, 0, data.Length);
                uint a = Adler32(data);
                ms.WriteByte((byte)(a >> 24));
                ms.WriteByte((byte)(a >> 16));
                ms.WriteByte((byte)(a >> 8));
                ms.WriteByte((byte)a);
                return ms.ToArray();
            }
        }

        public static byte[] DecompressBytes(byte[] data)
        {
            if (data.Length < 6 || (data[0] & 0x0F) != 8 || ((data[0] << 8) | data[1]) % 31 != 0)
                throw new InvalidDataException("Not zlib data");
            using (var input = new MemoryStream(data, 2, data.Length - 6))
            using (var ds = new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                ds.CopyTo(output);
                byte[] result = output.ToArray();
                uint expected = (uint)(data[data.Length - 4] << 24 | data[data.Length - 3] << 16 | data[data.Length - 2] << 8 | data[data.Length - 1]);
                if (Adler32(result) != expected) throw new InvalidDataException("zlib checksum mismatch");
                return result;
            }
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
    }
}

namespace BraraRia.N_MISPRO
{
    /// <summary>A list of lines, read as name=value pairs where a line has '='.</summary>
    public class TStrings
    {
        private readonly List<string> lines = new List<string>();

        public string Text
        {
            get { return string.Join("\r\n", lines) + (lines.Count > 0 ? "\r\n" : ""); }
            set
            {
                lines.Clear();
                if (string.IsNullOrEmpty(value)) return;
                string[] parts = value.Replace("\r\n", "\n").Split('\n');
                int n = parts.Length;
                if (n > 0 && parts[n - 1] == "") n--;
                for (int i = 0; i < n; i++) lines.Add(parts[i]);
            }
        }

        public int Count { get { return lines.Count; } }

        public string Names(int index)
        {
            string line = lines[index];
            int eq = line.IndexOf('=');
            return eq < 0 ? "" : line.Substring(0, eq);
        }
    }
}
