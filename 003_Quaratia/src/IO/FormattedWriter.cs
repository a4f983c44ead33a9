/*
 * Wraps a TextWriter to emit text with a running indent prefix of two spaces per level. Indent and
 * Outdent grow and shrink the prefix, WriteIndent emits it, and the formatted Write inserts it
 * after every interior newline. Output always uses '\n' line endings.
 */
using System.Text;

namespace Quaratia.IO;

public class FormattedWriter
{
    public const string INDENT = "  ";
	
    private readonly TextWriter _Writer;
    private string _CurrentIndent = "";
	
    public FormattedWriter(TextWriter writer)
    {
        _Writer = writer;
        _Writer.NewLine = "\n";
    }

    public void Indent()
    {
        _CurrentIndent += INDENT;
    }

    public void Outdent()
    {
        // Must follow a matching Indent; with an empty prefix the start index is negative and
        // Remove throws.
        _CurrentIndent = _CurrentIndent.Remove(_CurrentIndent.Length - INDENT.Length);
    }

    public void Write(char val)
    {
        _Writer.Write(val);
    }

    public void WriteLine(char val)
    {
        _Writer.WriteLine(val);
    }

    public void WriteIndent()
    {
        _Writer.Write(_CurrentIndent);
    }

    public void Write(string val)
    {
        _Writer.Write(val);
    }

    public void Write(string format, params object[] vals)
    {
        if (format.Length == 0)
        {
            return;
        }

        var builder = new StringBuilder(format.Length * 2);
        if (vals.Length == 0)
        {
            builder.Append(format);
        }
        else
        {
            builder.AppendFormat(format, vals);
        }

        // Don't need to deal with the final \n as it is going to be ignored.
	
        var i = builder.Length - 1;
        while (i >= 0 && builder[i] == '\n')
        {
            i--;
        }

	
        // Only newlines before the trailing ones get the indent: with prefix "  ", "a\nb\n\n"
        // becomes "a\n  b\n\n".
        builder.Replace("\n", "\n" + _CurrentIndent, 0, i + 1);
        _Writer.Write(builder.ToString());
    }

    public void WriteLine(string format = "", params object[] vals)
    {
        if (format.Length > 0)
        {
            Write(format, vals);
        }
	
        _Writer.Write('\n');
    }

    public void Close()
    {
        _Writer.Close();
    }
}
