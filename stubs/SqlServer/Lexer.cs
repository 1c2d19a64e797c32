// Stand-in for Microsoft SQL Server: runs this project's T-SQL on SQLite.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

/// <summary>词法单元：K 为 w 单词、q [名称]、s '字符串'、n 数字、v @变量、o 运算符、e 结束；P 为在原文中的位置</summary>
internal sealed class Tok
{
    public readonly char K;
    public readonly string S, U;
    public readonly int P;
    public Tok(char k, string s, int pos = 0) { K = k; S = s; U = k == 'w' ? s.ToUpperInvariant() : s; P = pos; }
    public bool Is(string u) => (K == 'w' || K == 'o') && U == u;
    public bool Name => K == 'w' || K == 'q';
    public override string ToString() => S;
}

/// <summary>T-SQL 分词：字符串、[名称]、注释、N'..'；GO 行切分批</summary>
internal static class Lexer
{
    static readonly string[] Ops2 = { "<=", ">=", "<>", "!=", "!<", "!>", "+=", "-=", "*=", "/=" };

    public static string[] Batches(string sql) =>
        Regex.Split(sql ?? "", @"^[ \t]*GO[ \t]*;?[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

    public static List<Tok> Lex(string sql)
    {
        var r = new List<Tok>();
        int i = 0, n = sql.Length;
        while (i < n)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            int s = i;
            if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'' || c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : c;
                var sb = new StringBuilder();
                for (i++; ; i++)
                {
                    if (i >= n) throw new SqlServerException(105, "Unclosed quotation mark after the character string '" + sb + "'.", 15);
                    if (sql[i] == close) { if (i + 1 < n && sql[i + 1] == close) { sb.Append(close); i++; continue; } i++; break; }
                    sb.Append(sql[i]);
                }
                r.Add(new Tok(c == '\'' ? 's' : 'q', sb.ToString(), s));
                continue;
            }
            if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
            {
                for (i++; i < n && (char.IsLetterOrDigit(sql[i]) || "_@#$".IndexOf(sql[i]) >= 0); i++) { }
                r.Add(new Tok(c == '@' ? 'v' : 'w', sql.Substring(s, i - s), s));
                continue;
            }
            // Only digits and dots are taken, so 0x binary and 1e5 float constants split into
            // several tokens here, unlike SQL Server.
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
            {
                while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                r.Add(new Tok('n', sql.Substring(s, i - s), s));
                continue;
            }
            string two = i + 1 < n ? sql.Substring(i, 2) : "";
            if (System.Array.IndexOf(Ops2, two) >= 0) { r.Add(new Tok('o', two, s)); i += 2; continue; }
            r.Add(new Tok('o', c.ToString(), s));
            i++;
        }
        r.Add(new Tok('e', "", n));
        return r;
    }
}
