/*
 * Writes JSON text through a state stack kept by the base JsonWriter. Each container pushes a
 * state that records whether it is an object or array, whether its first member is still to come,
 * and whether a key waits for its value. Every write calls Punctuate first to decide on a comma,
 * then clears the expecting-value flag so the next key or element is separated.
 */
namespace Quaratia.IO {
    using System.IO;
    using System;
    using System.Diagnostics;
    using Quaratia.Core.Utils;

    public class StrictJsonWriter : JsonWriter
    {
		
        public StrictJsonWriter(TextWriter writer) : base(writer) {}

        public override void WriteKey(string key, bool skipEscape=false)
        {
            var state = PeekState();
            // Active only in debug builds, the assertion requires the top state to be an object
            // not already waiting for a value, so two keys in a row are caught.
            Debug.Assert(state.IsWritingObject() && !state.IsExpectingValue());
            Punctuate();
            WriteString(key, skipEscape);
            Writer.Write(':');
            SetExpectingValue();
        }

        public override void WriteKey(Guid key) {
            // The "N" format gives 32 hex digits without hyphens, which need no escaping.
            WriteKey(key.ToString("N"), skipEscape:true);
        }

        public override void WriteNull()
        {
            Punctuate();
            Writer.Write("null");
            SetNotExpectingValue();
        }

        public override void WriteValue(string val, bool skipEscape = false)
        {
            // A null string is written as the literal null, not as an empty string.
            if (val == null) {
                WriteNull();
                return;
            }
            Punctuate();
            WriteString(val, skipEscape);
            SetNotExpectingValue();
        }

        public override void WriteValue(long val, bool useHex=false)
        {
            Punctuate();
            WriteInt(val, useHex);
            SetNotExpectingValue();
        }

        public override void WriteValue(int val, bool useHex=false)
        {
            Punctuate();
            WriteInt(val, useHex);
            SetNotExpectingValue();
        }

        public override void WriteValue(double val)
        {
            Punctuate();
            WriteDouble(val);
            SetNotExpectingValue();
        }

        public override void WriteValue(bool val)
        {
            Punctuate();
            WriteBool(val);
            SetNotExpectingValue();
        }

        public override void WriteValue(DateTime val)
        {
            Punctuate();
            WriteDateTime(val);
            SetNotExpectingValue();
        }

        public override void WriteValue(Guid val)
        {
            WriteValue(val.ToString("N"), skipEscape:true);
        }

        private void Punctuate()
        {

            // A value right after a key gets no comma, since the colon already separates them.
            // Otherwise the first member of a container clears its first flag and later ones get a
            // leading comma: keys a and b with values 1 and 2 give {"a":1,"b":2}.
            var state=PeekState();
            if ((state & StateFlags.ExpectingValue) != 0 && (state & StateFlags.WritingObject) != 0)
                return;

            if (!state.IsWritingFirst())
                Writer.Write(',');
            else
                SetNotWritingFirst();
        }



        public override void StartObject()
        {
            Punctuate();
            // WriteLine puts a line break after the opening brace; arrays and closing brackets get
            // none.
            Writer.WriteLine('{');
            PushState(StateFlags.WritingObject | StateFlags.IsFirst);
        }

        public override void FinishObject()
        {
            Writer.Write('}');
            // After the pop the top state is the enclosing container; clearing its expecting-value
            // flag makes an object written as a property value count as that value, so the next
            // key gets its comma.
            PopState();
            SetNotExpectingValue();
        }

        public override void StartArray()
        {
            Punctuate();
            Writer.Write('[');
            PushState(StateFlags.WritingArray | StateFlags.IsFirst);
        }

        public override void FinishArray()
        {
            Writer.Write(']');
            PopState();
            // As in FinishObject, the enclosing container's pending value is marked complete.
            SetNotExpectingValue();
        }
    }
}
