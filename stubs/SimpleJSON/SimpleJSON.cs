// Stand-in for the SimpleJSON community helper: escapes a string for use inside a JSON string literal.
using System.Text;

public static class SimpleJSON
{
    public static string EscapeString(string text)
    {
        var result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            switch (c)
            {
                case '\\': result.Append("\\\\"); break;
                case '"': result.Append("\\\""); break;
                case '\n': result.Append("\\n"); break;
                case '\r': result.Append("\\r"); break;
                case '\t': result.Append("\\t"); break;
                case '\b': result.Append("\\b"); break;
                case '\f': result.Append("\\f"); break;
                default:
                    if (c < ' ')
                        result.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        result.Append(c);
                    break;
            }
        }
        return result.ToString();
    }
}
