/*
 * Extension methods for Newtonsoft's JsonWriter: TrapObject and TrapArray write the opening token
 * and return a disposable that writes the matching close, so nested using blocks produce balanced
 * JSON, and the Property overloads write a name followed by its value.
 */
using System;
using Quaratia.Linq;
using Newtonsoft.Json;

namespace Quaratia.Utils
{
    public static class JsonFunctions
    {
        public static IDisposable TrapObject(this JsonWriter writer)
        {
            writer.WriteStartObject();

            return new Trapper(() =>  writer.WriteEndObject());
        }
        public static IDisposable TrapArray(this JsonWriter writer)
        {
            writer.WriteStartArray();

            return new Trapper(() => writer.WriteEndArray());
        }

        public static void Property(this JsonWriter writer, string name, string value, bool writeNulls = false)
        {
            // A null string is skipped entirely, name included, unless writeNulls is set, in which
            // case the name is written with a JSON null.
            if(value == null && !writeNulls)
                return;

            writer.WritePropertyName(name);
            writer.WriteValue(value);
        }
        public static void Property(this JsonWriter writer, string name, int value)
        {
            writer.WritePropertyName(name);
            writer.WriteValue(value);
        }
        public static void Property(this JsonWriter writer, string name, long value)
        {
            writer.WritePropertyName(name);
            writer.WriteValue(value);
        }
    }
}
