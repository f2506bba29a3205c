/// <summary>
/// Reads text written by DataWriter: words and numbers separated by white space, or whole lines.
/// </summary>
public class Parser
{
    readonly string text;
    int position;

    public Parser(string text) => this.text = text ?? "";

    public int Int => int.Parse(GetWord());
    public int UInt => (int)uint.Parse(GetWord());
    public bool Bool => GetWord() is string word && (word == "1" || word.ToLower() == "true");

    public char Char
    {
        get
        {
            SkipWhiteSpace();
            return text[position++];
        }
    }

    /// <summary>
    /// True when nothing but white space is left.
    /// </summary>
    public bool IsEnd
    {
        get
        {
            SkipWhiteSpace();
            return position >= text.Length;
        }
    }

    /// <summary>
    /// One whole line, which may be empty.
    /// </summary>
    public string Paragraph => GetTheRestOfLine();

    public string GetWord()
    {
        SkipWhiteSpace();
        int start = position;
        while (position < text.Length && !char.IsWhiteSpace(text[position]))
            position++;
        return text[start..position];
    }

    /// <summary>
    /// What is left of the current line, spaces included; the line break is passed over.
    /// </summary>
    public string GetTheRestOfLine()
    {
        if (position >= text.Length)
            return "";
        int end = text.IndexOf('\n', position);
        if (end < 0)
            end = text.Length;
        string line = text[position..end].TrimEnd('\r');
        position = end + 1;
        return line;
    }

    void SkipWhiteSpace()
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;
    }
}
