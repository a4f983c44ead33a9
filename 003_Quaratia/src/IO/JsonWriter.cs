/*
 * Abstract base for JSON output through a FormattedWriter; Create returns the StrictJsonWriter
 * subclass. Subclasses implement the abstract key, value, start and finish methods. The base
 * supplies wrappers that run a callback or a using block between a start and its finish, plus
 * protected helpers that render strings, numbers, booleans and dates. Nesting is tracked in a list
 * of StateFlags used as a stack, one entry per level: the flag setters edit only the top entry,
 * and PushState and PopState change the depth. Close runs Finish and then closes the underlying
 * writer.
 */
using System.Globalization;
using System.Text;
using Quaratia.Linq;

namespace Quaratia.IO;

/// <summary>
/// Bit flags combined within one stack entry, so a single level can be writing an object, at its
/// first item and expecting a value all at once.
/// </summary>
[Flags]
public enum StateFlags : uint
{
    WritingObject = 1,
    WritingArray = 2,
    ExpectingValue = 4,
    IsFirst = 8,
}

public static class StateFlagFunctions
{
    public static bool IsWritingObject(this StateFlags state)
    {
        return (state & StateFlags.WritingObject) != 0;
    }

    public static bool IsWritingArray(this StateFlags state)
    {
        return (state & StateFlags.WritingArray) != 0;
    }

    public static bool IsWritingFirst(this StateFlags state)
    {
        return (state & StateFlags.IsFirst) != 0;
    }

    public static bool IsExpectingValue(this StateFlags state)
    {
        return (state & StateFlags.ExpectingValue) != 0;
    }
}

public abstract class JsonWriter
{
    /// <summary>
    /// Starts with one IsFirst entry for the top level; the Set methods and SetCurrentState all
    /// work on the last element, and they throw if the list is ever emptied.
    /// </summary>
    private readonly List<StateFlags> _StateList = new List<StateFlags> { StateFlags.IsFirst };

    protected JsonWriter(Stream s)
    {
        // Close closes this StreamWriter and with it the stream.
        Writer = new FormattedWriter(new StreamWriter(s));
    }

    protected JsonWriter(TextWriter writer)
    {
        Writer = new FormattedWriter(writer);
    }

    protected FormattedWriter Writer { get; }


    public static JsonWriter Create(TextWriter writer)
    {
        return new StrictJsonWriter(writer);
    }

    public void Object(AxAction a)
    {
        // If the callback throws, FinishObject is not reached and the object stays open.
        StartObject();
        a();
        FinishObject();
    }

    /// <summary>
    /// Opens the object at once; disposing the returned value closes it, so a using statement pairs
    /// the two calls.
    /// </summary>
    public ObjectTrapper UsingObject()
    {
        StartObject();
        return new ObjectTrapper(this);
    }

    public struct ObjectTrapper : IDisposable
    {
        private readonly JsonWriter _Writer;

        public ObjectTrapper(JsonWriter writer)
        {
            _Writer = writer;
        }

        public void Dispose()
        {
            _Writer.FinishObject();
        }
    }

    public ArrayTrapper UsingArray()
    {
        StartArray();
        return new ArrayTrapper(this);
    }

    public struct ArrayTrapper : IDisposable
    {
        private readonly JsonWriter _Writer;

        public ArrayTrapper(JsonWriter writer)
        {
            _Writer = writer;
        }

        public void Dispose()
        {
            _Writer.FinishArray();
        }
    }

    public void Array<T>(IEnumerable<T> list, AxAction<T> action)
    {
        // The action must write each item's value itself; the array is closed after the last item.
        Array(() =>
              {
                  foreach (var item in list)
                  {
                      action(item);
                  }
              });
    }

    public void Array(IEnumerable<string> list)
    {
        Array(() =>
              {
                  // Strings go through WriteValue with escaping on.
                  foreach (var item in list)
                  {
                      WriteValue(item);
                  }
              });
    }

    public void Array(IEnumerable<int> list)
    {
        Array(() =>
              {
                  foreach (var item in list)
                  {
                      WriteValue(item);
                  }
              });
    }

    public void Array(IEnumerable<float> list)
    {
        Array(() =>
              {
                  foreach (var item in list)
                  {
                      WriteValue(item);
                  }
              });
    }

    public void Array(IEnumerable<Guid> list)
    {
        Array(() =>
              {
                  foreach (var item in list)
                  {
                      WriteValue(item);
                  }
              });
    }

    public void Array(AxAction a)
    {
        StartArray();
        a();
        FinishArray();
    }


    /// <summary>
    /// Empty hook that Close calls before closing the writer; subclasses can override it to emit
    /// closing text.
    /// </summary>
    public virtual void Finish()
    {
    }

    public virtual void Close()
    {
        Finish();
        Writer.Close();
    }


    public void SetWritingObject()
    {
        // ORs the flag into the top entry only; the matching SetNot methods clear it with AND NOT,
        // leaving other flags alone.
        _StateList[_StateList.Count - 1] |= StateFlags.WritingObject;
    }

    public void SetWritingArray()
    {
        _StateList[_StateList.Count - 1] |= StateFlags.WritingArray;
    }

    public void SetWritingFirst()
    {
        _StateList[_StateList.Count - 1] |= StateFlags.IsFirst;
    }

    public void SetExpectingValue()
    {
        _StateList[_StateList.Count - 1] |= StateFlags.ExpectingValue;
    }

    public void SetNotWritingObject()
    {
        _StateList[_StateList.Count - 1] &= ~StateFlags.WritingObject;
    }

    public void SetNotWritingArray()
    {
        _StateList[_StateList.Count - 1] &= ~StateFlags.WritingArray;
    }

    public void SetNotWritingFirst()
    {
        _StateList[_StateList.Count - 1] &= ~StateFlags.IsFirst;
    }

    public void SetNotExpectingValue()
    {
        _StateList[_StateList.Count - 1] &= ~StateFlags.ExpectingValue;
    }

    protected void PushState(StateFlags flags)
    {
        _StateList.Push(flags);
    }

    protected StateFlags PopState()
    {
        return _StateList.Pop();
    }

    protected StateFlags PeekState()
    {
        return _StateList.Peek();
    }

    protected void SetCurrentState(StateFlags val)
    {
        // Replaces every flag of the top entry, unlike the Set methods that change one bit.
        _StateList[_StateList.Count - 1] = val;
    }

    public abstract void WriteKey(string key, bool skipEscape = false);
    public abstract void WriteKey(Guid key);
    public abstract void WriteValue(string val, bool skipEscape = false);
    public abstract void WriteValue(long val, bool useHex = false);
    public abstract void WriteValue(int val, bool useHex = false);
    public abstract void WriteValue(double val);
    public abstract void WriteValue(bool val);
    public abstract void WriteValue(DateTime val);
    public abstract void WriteValue(Guid val);
    public abstract void WriteNull();
    public abstract void StartObject();
    public abstract void FinishObject();
    public abstract void StartArray();
    public abstract void FinishArray();

    /// <summary>
    /// Writes the key, then the value; in the overloads with a single skipEscape flag, it applies
    /// to the key only.
    /// </summary>
    public void WriteKeyAndValue(string key, string val, bool skipKeyEscape = false, bool skipValueEscape = false)
    {
        WriteKey(key, skipKeyEscape);
        WriteValue(val, skipValueEscape);
    }

    public void WriteKeyAndValue(string key, int val, bool skipEscape = false)
    {
        WriteKey(key, skipEscape);
        WriteValue(val);
    }

    public void WriteKeyAndValue(string key, long val, bool skipEscape = false)
    {
        WriteKey(key, skipEscape);
        WriteValue(val);
    }

    public void WriteKeyAndValue(string key, double val, bool skipEscape = false)
    {
        WriteKey(key, skipEscape);
        WriteValue(val);
    }

    public void WriteKeyAndValue(string key, bool val, bool skipEscape = false)
    {
        WriteKey(key, skipEscape);
        WriteValue(val);
    }

    public void WriteKeyAndValue(string key, DateTime val, bool skipEscape = false)
    {
        WriteKey(key, skipEscape);
        WriteValue(val);
    }

    public void WriteKeyAndValue(string key, Guid val, bool skipEscape = false)
    {
        WriteKey(key, skipEscape);
        WriteValue(val);
    }

    public void WriteKeyAndValue(Guid key, Guid val)
    {
        WriteKey(key);
        WriteValue(val);
    }


    /// <summary>
    /// Set-only: writer["name"] = "x" writes the key and the escaped string value.
    /// </summary>
    public string this[string key]
    {
        set
        {
            WriteKeyAndValue(key, value);
        }
    }

    protected void WriteString(string text, bool skipEscape)
    {
        Writer.Write('\"');
        // With skipEscape the text goes out unchanged, so any quotes, backslashes or line breaks
        // in it must already be escaped.
        if (skipEscape)
        {
            Writer.Write(text);
        }
        else
        {
            WriteEscapedString(text);
        }

        Writer.Write('\"');
    }

    protected void WriteInt(long val, bool useHex)
    {
        // Hex output is "0x" plus upper-case digits: 255 gives "0xFF", and negative values show
        // their two's complement, so -1 as a long gives "0xFFFFFFFFFFFFFFFF".
        var str = useHex ? $"0x{val:X}" : val.ToStringNoCulture();
        Writer.Write(str);
    }

    protected void WriteInt(int val, bool useHex)
    {
        var str = useHex ? $"0x{val:X}" : val.ToStringNoCulture();
        Writer.Write(str);
    }

    protected void WriteUInt(ulong val, bool useHex)
    {
        var str = useHex ? $"0x{val:X}" : val.ToStringNoCulture();
        Writer.Write(str);
    }

    protected void WriteDouble(double val)
    {
        // The invariant culture keeps the decimal point a '.', so 1.5 prints "1.5" in every
        // locale.
        Writer.Write(val.ToString(CultureInfo.InvariantCulture));
    }

    protected void WriteBool(bool val)
    {
        Writer.Write(val ? "true" : "false");
    }

    protected void WriteDateTime(DateTime val)
    {
        // The output is a JavaScript constructor call, not a JSON literal. Local and unspecified
        // values are first converted to UTC; 1970-01-01 00:00:01 UTC gives "new Date(1000)".
        var epoch = new DateTime(1970, 1, 1);
        // JavaScript dates are based on UTC
        var str = "new Date(" + (val.ToUniversalTime() - epoch).TotalMilliseconds.ToString(CultureInfo.InvariantCulture) + ")";
        Writer.Write(str);
    }

    protected void WriteRawValue(object obj)
    {
        // Matching is on the exact runtime type, so null, float, decimal and any other type reach
        // the final throw.
        if (obj is string val)
        {
            WriteString(val, false);
        }
        else if (obj is int i)
        {
            WriteInt(i, false);
        }
        else if (obj is long j)
        {
            WriteInt(j, false);
        }
        else if (obj is ulong ul)
        {
            WriteUInt(ul, false);
        }
        else if (obj is double d)
        {
            WriteDouble(d);
        }
        else if (obj is bool b)
        {
            WriteBool(b);
        }
        else if (obj is DateTime dt)
        {
            WriteDateTime(dt);
        }
        else if (obj is Guid g)
        {
            // The "N" format gives 32 hex digits without hyphens, so escaping is not needed.
            WriteString(g.ToString("N"), true);
        }
        else
        {
            throw new ArgumentOutOfRangeException(nameof(obj), obj, "invalid type");
        }
    }

    private void WriteEscapedString(string val)
    {
        for (var i = 0; i < val.Length; i++)
        {
            char c = val[i];
            // Only these nine characters are escaped, and other control characters are written
            // unchanged. U+2028 and U+2029 are escaped because JavaScript treats them as line
            // terminators.
            switch (c)
            {
                case '\\': Writer.Write(@"\\"); continue;
                case '"': Writer.Write(@"\"""); continue;
                case '\b': Writer.Write(@"\b"); continue;
                case '\f': Writer.Write(@"\f"); continue;
                case '\n': Writer.Write(@"\n"); continue;
                case '\r': Writer.Write(@"\r"); continue;
                case '\t': Writer.Write(@"\t"); continue;
                case '\u2029': Writer.Write(@"\u2029"); continue;
                case '\u2028': Writer.Write(@"\u2028"); continue;
            }

            // Characters go out one by one through Write(char), so no indent is inserted inside
            // the string.
            Writer.Write(c);
        }
    }

    private static string Escape(string val)
    {
        // Applies the same escape table as WriteEscapedString but returns the result as a string.
        var builder = new StringBuilder();
        foreach (var c in val)
        {
            switch (c)
            {
                case '\\': builder.Append(@"\\"); continue;
                case '"': builder.Append(@"\"""); continue;
                case '\b': builder.Append(@"\b"); continue;
                case '\f': builder.Append(@"\f"); continue;
                case '\n': builder.Append(@"\n"); continue;
                case '\r': builder.Append(@"\r"); continue;
                case '\t': builder.Append(@"\t"); continue;
                case '\u2029': builder.Append(@"\u2029"); continue;
                case '\u2028': builder.Append(@"\u2028"); continue;
            }

            builder.Append(c);
        }

        return builder.ToString();
    }
}
