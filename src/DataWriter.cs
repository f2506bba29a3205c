using System.Text;

/// <summary>
/// Writes values as text, each followed by the separator, in the form that Parser reads back.
/// </summary>
public class DataWriter
{
    readonly string separator;
    readonly StringBuilder text = new StringBuilder();

    public DataWriter(string separator) => this.separator = separator;

    public string GetText(IWritableData data)
    {
        data.ToText(this);
        return text.ToString();
    }

    public void Write(string value) => text.Append(value).Append(separator);
    public void Write(int value) => Write(value.ToString());
    public void Write(char value) => Write(value.ToString());
    public void Write(bool value) => Write(value.ToInt());

    /// <summary>
    /// A name and its number on one line; the name must hold no white space.
    /// </summary>
    public void Write(string name, int value) => Write(name + " " + value);
}
