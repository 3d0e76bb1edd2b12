// Part of the Unity engine stand-in: Unity's serialization rules, shared by Resources, Instantiate and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();

        // A type by full name, or else by simple name, in the loaded assemblies (and those they reference).
        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var found))
                return found;
            found = Search(name);
            if (found == null)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (var reference in asm.GetReferencedAssemblies())
                        try { Assembly.Load(reference); } catch (Exception) { }
                found = Search(name);
            }
            types[name] = found;
            return found;
        }

        static Type Search(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in assemblies)
            {
                var t = asm.GetType(name);
                if (t != null)
                    return t;
            }
            foreach (var asm in assemblies)
            {
                string asmName = asm.GetName().Name;
                if (asm.IsDynamic || asmName.StartsWith("System") || asmName.StartsWith("Microsoft") || asmName == "mscorlib" || asmName == "netstandard")
                    continue;
                Type[] all;
                try { all = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var t in all)
                    if (t != null && (t.Name == name || t.FullName.Replace('+', '.') == name))
                        return t;
            }
            return null;
        }

        // The fields Unity would serialize: public or [SerializeField], not static, const, readonly or [NonSerialized], of a serializable type.
        public static List<FieldInfo> Fields(Type type)
        {
            if (serialized.TryGetValue(type, out var list))
                return list;
            list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
                        list.Add(f);
            serialized[type] = list;
            return list;
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            // Abstract and interface types are never serialized here, even on fields marked
            // [SerializeReference], which Unity serializes by reference.
            if (t.IsGenericTypeDefinition || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
                return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static FieldInfo AnyField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Declared);
                if (f != null && !f.IsStatic)
                    return f;
            }
            return null;
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // Sets target's fields from a JSON object. With anyField, every field (any access) or writable property may be named;
        // otherwise only serialized fields. resolve turns a string into an engine object of the given type.
        public static void Populate(object target, JsonElement json, Func<string, Type, Object> resolve, bool anyField)
        {
            var type = target.GetType();
            foreach (var prop in json.EnumerateObject())
            {
                var field = anyField ? AnyField(type, prop.Name) : Fields(type).Find(f => f.Name == prop.Name);
                if (field != null)
                {
                    field.SetValue(target, Convert(prop.Value, field.FieldType, field.GetValue(target), resolve, anyField));
                    continue;
                }
                var property = anyField ? type.GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                if (property != null && property.CanWrite)
                    property.SetValue(target, Convert(prop.Value, property.PropertyType, property.CanRead ? property.GetValue(target) : null, resolve, anyField));
                else if (anyField)
                    Debug.LogWarning("No field '" + prop.Name + "' on " + type.FullName);
            }
        }

        public static object Convert(JsonElement e, Type t, object current, Func<string, Type, Object> resolve, bool anyField)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0) || (e.ValueKind == JsonValueKind.String && bool.Parse(e.GetString()));
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (e.ValueKind == JsonValueKind.String)
                    return System.Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
                if (e.TryGetInt64(out long l))
                    return System.Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
                return e.ValueKind == JsonValueKind.String && resolve != null ? resolve(e.GetString(), t) : null;
            if (t.IsArray)
            {
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                    items.Add(Convert(item, t.GetElementType(), null, resolve, anyField));
                var array = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in e.EnumerateArray())
                    list.Add(Convert(item, t.GetGenericArguments()[0], null, resolve, anyField));
                return list;
            }
            var result = current ?? NewInstance(t);
            if (e.ValueKind == JsonValueKind.Array)
            {
                // [x, y, z] fills the fields in declaration order (vectors, colors, rects).
                var fields = Fields(t);
                int i = 0;
                foreach (var item in e.EnumerateArray())
                {
                    fields[i].SetValue(result, Convert(item, fields[i].FieldType, null, resolve, anyField));
                    i++;
                }
            }
            else if (e.ValueKind == JsonValueKind.Object)
                Populate(result, e, resolve, anyField);
            return result;
        }

        // A copy of a serialized value: engine objects found in map are swapped for their copies, others are kept.
        public static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(Copy(item, map));
                    return newList;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Namespace == "UnityEngine"))
                return value;
            var result = NewInstance(t);
            CopyFields(value, result, map);
            return result;
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map));
        }

        public static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum en: w.WriteNumberValue(System.Convert.ToInt64(en)); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case char c: w.WriteNumberValue(c); return;
                case Object o:
                    w.WriteStartObject();
                    w.WriteNumber("instanceID", o.GetInstanceID());
                    w.WriteEndObject();
                    return;
                case IList list:
                    w.WriteStartArray();
                    foreach (var item in list)
                        Write(w, item);
                    w.WriteEndArray();
                    return;
            }
            if (value.GetType().IsPrimitive || value is decimal)
            {
                w.WriteRawValue(System.Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            WriteFields(w, value);
        }

        // An object with its serialized fields (engine objects too, when they are the one being written).
        public static void WriteFields(Utf8JsonWriter w, object value)
        {
            w.WriteStartObject();
            foreach (var field in Fields(value.GetType()))
            {
                var v = field.GetValue(value);
                w.WritePropertyName(field.Name);
                if (v == null && field.FieldType == typeof(string))
                    w.WriteStringValue("");
                else if (v == null && typeof(IList).IsAssignableFrom(field.FieldType))
                    w.WriteRawValue("[]");
                else
                    Write(w, v);
            }
            w.WriteEndObject();
        }
    }
}
