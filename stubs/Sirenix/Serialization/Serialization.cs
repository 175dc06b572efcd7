// Stand-in for Sirenix Odin Serializer (Sirenix.Serialization): formatters, serializers and a small binary data format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Sirenix.Serialization
{
    /// <summary>
    /// Only Binary exists here, while Odin also offers JSON and Nodes formats.
    /// </summary>
    public enum DataFormat { Binary }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomFormatterAttribute : Attribute { }

    public interface IDataWriter
    {
        void WriteInt32(string name, int value);
    }

    public interface IDataReader
    {
        bool ReadInt32(out int value);
    }

    public interface IFormatter<T>
    {
        void Serialize(T value, IDataWriter writer);
        T Deserialize(IDataReader reader);
    }

    public abstract class MinimalBaseFormatter<T> : IFormatter<T>
    {
        public T Deserialize(IDataReader reader)
        {
            T value = typeof(T).IsValueType ? default : (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            Read(ref value, reader);
            return value;
        }

        public void Serialize(T value, IDataWriter writer) => Write(ref value, writer);

        protected abstract void Read(ref T value, IDataReader reader);
        protected abstract void Write(ref T value, IDataWriter writer);
    }

    public abstract class Serializer
    {
        static readonly Dictionary<Type, Serializer> cache = new Dictionary<Type, Serializer>();

        public static Serializer<T> Get<T>()
        {
            lock (cache)
            {
                if (!cache.TryGetValue(typeof(T), out var s))
                    cache[typeof(T)] = s = typeof(T) == typeof(int) ? new Int32Serializer() : (Serializer)new FormatterSerializer<T>();
                return (Serializer<T>)s;
            }
        }
    }

    public abstract class Serializer<T> : Serializer
    {
        public abstract T ReadValue(IDataReader reader);
        public abstract void WriteValue(T value, IDataWriter writer);
    }

    public sealed class Int32Serializer : Serializer<int>
    {
        public override int ReadValue(IDataReader reader)
            => reader.ReadInt32(out var v) ? v : throw new InvalidDataException("Expected an int entry.");
        public override void WriteValue(int value, IDataWriter writer) => writer.WriteInt32(null, value);
    }

    // Any other type goes through its [CustomFormatter] formatter.
    sealed class FormatterSerializer<T> : Serializer<T>
    {
        IFormatter<T> Formatter => FormatterLocator.GetFormatter<T>() ?? throw new NotSupportedException("No formatter for " + typeof(T));
        public override T ReadValue(IDataReader reader) => Formatter.Deserialize(reader);
        public override void WriteValue(T value, IDataWriter writer) => Formatter.Serialize(value, writer);
    }

    // Finds classes marked [CustomFormatter] in the loaded assemblies (and those they reference).
    public static class FormatterLocator
    {
        static Dictionary<Type, Type> formatters;

        public static IFormatter<T> GetFormatter<T>()
        {
            lock (typeof(FormatterLocator))
            {
                if (formatters == null) formatters = Scan();
                return formatters.TryGetValue(typeof(T), out var f) ? (IFormatter<T>)Activator.CreateInstance(f) : null;
            }
        }

        static Dictionary<Type, Type> Scan()
        {
            var found = new Dictionary<Type, Type>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            foreach (var a in assemblies.ToArray())
                foreach (var r in a.GetReferencedAssemblies())
                    if (!assemblies.Any(x => x.FullName == r.FullName))
                        try { assemblies.Add(Assembly.Load(r)); } catch { }
            foreach (var a in assemblies.Distinct())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.IsAbstract || t.GetCustomAttribute<CustomFormatterAttribute>() == null) continue;
                    var i = t.GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IFormatter<>));
                    if (i != null) found[i.GetGenericArguments()[0]] = t;
                }
            }
            return found;
        }
    }

    // Binary format: each entry is a type tag byte, a name (length-prefixed UTF-8, -1 for none) and the value.
    public sealed class BinaryDataWriter : IDataWriter
    {
        const byte Int32Tag = 1;
        readonly BinaryWriter w;
        public BinaryDataWriter(Stream stream) { w = new BinaryWriter(stream, Encoding.UTF8, true); }

        public void WriteInt32(string name, int value)
        {
            w.Write(Int32Tag);
            if (name == null) w.Write(-1); else { var b = Encoding.UTF8.GetBytes(name); w.Write(b.Length); w.Write(b); }
            w.Write(value);
            w.Flush();
        }
    }

    public sealed class BinaryDataReader : IDataReader
    {
        readonly BinaryReader r;
        public BinaryDataReader(Stream stream) { r = new BinaryReader(stream, Encoding.UTF8, true); }

        public bool ReadInt32(out int value)
        {
            value = 0;
            if (r.BaseStream.Position >= r.BaseStream.Length) return false;
            if (r.ReadByte() != 1) { r.BaseStream.Position--; return false; }
            int n = r.ReadInt32();
            if (n > 0) r.ReadBytes(n);
            value = r.ReadInt32();
            return true;
        }
    }

    public static class SerializationUtility
    {
        /// <summary>
        /// The format argument is ignored and the bytes follow this stub's own entry layout, so
        /// data written by Odin cannot be read here, nor data written here by Odin.
        /// </summary>
        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Get<T>().WriteValue(value, new BinaryDataWriter(ms));
                return ms.ToArray();
            }
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            using (var ms = new MemoryStream(bytes))
                return Serializer.Get<T>().ReadValue(new BinaryDataReader(ms));
        }
    }
}
