// Stands in for the Unity engine's JsonUtility: JSON of an object's serialized fields, following Unity's field rules.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const string TypeKey = "$type";
        /// <summary>
        /// Unity's serializer stops nesting at 10 levels. This stub allows 64 nesting steps before
        /// it writes null, an empty object or an empty array, and before it keeps the current value
        /// when reading.
        /// </summary>
        const int MaxDepth = 64;
        const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ---- public surface ----

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var w = new Utf8JsonWriter(stream, options)) WriteObject(w, obj, null, 0);
            return Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
        }

        public static T FromJson<T>(string json)
        {
            var result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return null;
            // Unity's FromJson rejects every UnityEngine.Object type with this exception,
            // ScriptableObject included, and leaves those to FromJsonOverwrite. This stub instead
            // creates a new ScriptableObject and fills its fields.
            bool scriptable = typeof(ScriptableObject).IsAssignableFrom(type);
            if (type.IsAbstract || type.IsInterface || (IsUnityObject(type) && !scriptable))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (var doc = Parse(json))
            {
                var root = RootObject(doc);
                object target = scriptable ? ScriptableObject.CreateInstance(type) : NewInstance(type);
                FillObject(root, target, 0);
                return target;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            using (var doc = Parse(json)) FillObject(RootObject(doc), objectToOverwrite, 0);
        }

        // ---- field rules (also used by other stand-in code) ----

        internal static IEnumerable<FieldInfo> SerializedFields(Type t) => t == null ? Array.Empty<FieldInfo>() : FieldsOf(t);

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f == null || f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !HasAttributeNamed(f, "SerializeReference")) return false;
            if (IsEngineBase(f.DeclaringType)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        static FieldInfo[] FieldsOf(Type t) => fieldCache.GetOrAdd(t, type =>
        {
            var chain = new List<Type>();
            for (var c = type; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType) chain.Add(c);
            chain.Reverse();
            var fields = new List<FieldInfo>();
            foreach (var c in chain)
            {
                if (IsEngineBase(c)) continue;
                foreach (var f in c.GetFields(DeclaredFields)) if (IsSerializedField(f)) fields.Add(f);
            }
            return fields.ToArray();
        });

        static bool HasAttributeNamed(FieldInfo f, string name)
        {
            foreach (var a in f.CustomAttributes)
            {
                var n = a.AttributeType.Name;
                if (n == name || n == name + "Attribute") return true;
            }
            return false;
        }

        static bool IsEngineNamespace(string ns) => ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
        static bool IsSystemNamespace(string ns) => ns != null && (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal));
        static bool IsUnityObject(Type t) => t != null && typeof(UnityEngine.Object).IsAssignableFrom(t);
        static bool IsBlankAsset(Type t) => IsUnityObject(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)
            && !typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null;
        static bool IsEngineBase(Type t) => t == typeof(UnityEngine.Object) || (IsUnityObject(t) && IsEngineNamespace(t.Namespace));
        static bool MayHoldScriptable(Type t) => typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAssignableFrom(typeof(ScriptableObject));
        static bool IsPlainValue(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

        static Type ElementType(Type t)
        {
            if (t.IsSZArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t == null || t.IsPointer || t.IsByRef || t.ContainsGenericParameters) return false;
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t == typeof(string) || t.IsEnum || t == typeof(decimal) || IsUnityObject(t)) return true;
            var et = ElementType(t);
            if (et != null) return allowCollection && IsSerializableType(et, false);
            if (t.IsArray || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t) || IsSystemNamespace(t.Namespace)) return false;
            if (t.IsInterface || t.IsAbstract) return true;
            if (t.IsValueType && IsEngineNamespace(t.Namespace)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---- writing ----

        static void WriteObject(Utf8JsonWriter w, object obj, Type declared, int depth)
        {
            var t = obj.GetType();
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            // Unity's JsonUtility writes no "$type" key. Here one is added whenever the runtime
            // type differs from the field's declared type, and ReadValue uses it through FindType
            // to pick the type to create.
            if (declared != null && t != declared) w.WriteString(TypeKey, t.FullName);
            foreach (var f in FieldsOf(t))
            {
                var value = f.GetValue(obj);
                if (SkipOnWrite(f.FieldType, value)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, value, depth + 1);
            }
            w.WriteEndObject();
        }

        // Engine object references other than ScriptableObjects have no JSON form here; such fields are left out.
        static bool SkipOnWrite(Type declared, object value)
        {
            // Unity writes every engine object reference, ScriptableObjects included, as an object
            // holding only its instanceID. This stub leaves out references to anything but
            // ScriptableObjects and writes ScriptableObjects out field by field.
            if (value is UnityEngine.Object) return !(value is ScriptableObject);
            if (IsUnityObject(declared)) return true;
            var et = ElementType(declared);
            return et != null && IsUnityObject(et) && !MayHoldScriptable(et);
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object value, int depth)
        {
            if (t.IsEnum)
            {
                var u = Enum.GetUnderlyingType(t);
                if (u == typeof(ulong) || u == typeof(uint) || u == typeof(ushort) || u == typeof(byte)) w.WriteNumberValue(Convert.ToUInt64(value, Inv));
                else w.WriteNumberValue(Convert.ToInt64(value, Inv));
                return;
            }
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: w.WriteBooleanValue((bool)value); return;
                case TypeCode.Char: w.WriteNumberValue((int)(char)value); return;
                case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64:
                    w.WriteNumberValue(Convert.ToInt64(value, Inv)); return;
                case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64:
                    w.WriteNumberValue(Convert.ToUInt64(value, Inv)); return;
                case TypeCode.Single:
                    var fl = (float)value;
                    if (float.IsFinite(fl)) w.WriteNumberValue(fl); else w.WriteStringValue(fl.ToString(Inv));
                    return;
                case TypeCode.Double:
                    var d = (double)value;
                    if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteStringValue(d.ToString(Inv));
                    return;
                case TypeCode.Decimal: w.WriteNumberValue((decimal)value); return;
                case TypeCode.String: w.WriteStringValue((string)value ?? ""); return;
            }
            var et = ElementType(t);
            if (et != null)
            {
                w.WriteStartArray();
                if (value != null && depth <= MaxDepth) foreach (var e in (IEnumerable)value) WriteValue(w, et, e, depth + 1);
                w.WriteEndArray();
                return;
            }
            if (value == null || depth > MaxDepth || (value is UnityEngine.Object && !(value is ScriptableObject)))
            {
                if (value == null && !t.IsAbstract && !t.IsInterface && !IsUnityObject(t) && depth <= MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); }
                else w.WriteNullValue();
                return;
            }
            WriteObject(w, value, t, depth);
        }

        // ---- reading ----

        static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 1024 });
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static JsonElement RootObject(JsonDocument doc)
        {
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return doc.RootElement;
        }

        static void FillObject(JsonElement json, object target, int depth)
        {
            foreach (var f in FieldsOf(target.GetType()))
            {
                if (!json.TryGetProperty(f.Name, out var v)) continue;
                if (ReadValue(f.FieldType, v, f.GetValue(target), depth + 1, out var result)) f.SetValue(target, result);
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        // Returns false when the current value should be kept.
        static bool ReadValue(Type t, JsonElement v, object current, int depth, out object result)
        {
            result = null;
            if (depth > MaxDepth) return false;
            if (t.IsEnum) return ReadEnum(t, v, out result);
            if (IsPlainValue(t)) return ReadPlain(t, v, out result);
            var et = ElementType(t);
            if (et != null) return ReadCollection(t, et, v, depth, out result);
            if (v.ValueKind == JsonValueKind.Null)
            {
                if (t.IsValueType || IsUnityObject(t) || current is UnityEngine.Object) return false;
                return true;
            }
            if (v.ValueKind != JsonValueKind.Object) return false;
            var actualType = t;
            if (v.TryGetProperty(TypeKey, out var typeName) && typeName.ValueKind == JsonValueKind.String)
            {
                var found = FindType(typeName.GetString());
                if (found != null && t.IsAssignableFrom(found) && !found.IsAbstract && !found.IsInterface) actualType = found;
            }
            else if (current != null && !(current is UnityEngine.Object)) actualType = current.GetType();
            if (IsBlankAsset(actualType))
            {
                // Missing art: a JSON object stands for a blank asset (sprite, texture...), named by its "name".
                var asset = (UnityEngine.Object)Activator.CreateInstance(actualType);
                if (v.TryGetProperty("name", out var assetName) && assetName.ValueKind == JsonValueKind.String) asset.name = assetName.GetString();
                result = asset;
                return true;
            }
            if (IsUnityObject(actualType))
            {
                if (!typeof(ScriptableObject).IsAssignableFrom(actualType) || actualType.IsAbstract) return false;
                // Unity resolves object reference fields only by instance ID and never creates an
                // asset from the JSON. This stub makes a new ScriptableObject and fills its fields
                // from the JSON object.
                result = ScriptableObject.CreateInstance(actualType);
                if (result == null) return false;
                // An asset's name, as Unity writes it (m_Name).
                if (v.TryGetProperty("m_Name", out var assetName) && assetName.ValueKind == JsonValueKind.String) ((UnityEngine.Object)result).name = assetName.GetString();
            }
            else if (current != null && current.GetType() == actualType) result = current;
            else if (actualType.IsAbstract || actualType.IsInterface) return false;
            else result = NewInstance(actualType);
            FillObject(v, result, depth);
            return true;
        }

        static bool ReadCollection(Type t, Type et, JsonElement v, int depth, out object result)
        {
            result = null;
            if (v.ValueKind != JsonValueKind.Array) return false;
            if (IsUnityObject(et) && !MayHoldScriptable(et) && !IsBlankAsset(et)) return false;
            var items = new List<object>();
            foreach (var e in v.EnumerateArray())
                items.Add(ReadValue(et, e, null, depth + 1, out var item) ? item : (et.IsValueType ? Activator.CreateInstance(et) : null));
            if (t.IsArray)
            {
                var arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                result = arr;
            }
            else
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                result = list;
            }
            return true;
        }

        static bool ReadEnum(Type t, JsonElement v, out object result)
        {
            result = null;
            if (v.ValueKind == JsonValueKind.String) return Enum.TryParse(t, v.GetString(), true, out result);
            if (v.ValueKind != JsonValueKind.Number) return false;
            if (v.TryGetInt64(out var l)) result = Enum.ToObject(t, l);
            else if (v.TryGetUInt64(out var ul)) result = Enum.ToObject(t, ul);
            else return false;
            return true;
        }

        static bool ReadPlain(Type t, JsonElement v, out object result)
        {
            result = null;
            var code = Type.GetTypeCode(t);
            try
            {
                switch (v.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = v.GetString();
                        if (code == TypeCode.String) result = s;
                        else if (code == TypeCode.Char && s.Length == 1) result = s[0];
                        else if (code == TypeCode.Single && float.TryParse(s, NumberStyles.Float, Inv, out var fs)) result = fs;
                        else if (code == TypeCode.Double && double.TryParse(s, NumberStyles.Float, Inv, out var ds)) result = ds;
                        else return false;
                        return true;
                    case JsonValueKind.Null:
                        return code == TypeCode.String;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        if (code == TypeCode.String) return false;
                        result = code == TypeCode.Boolean ? v.GetBoolean() : Convert.ChangeType(v.GetBoolean() ? 1 : 0, code, Inv);
                        return true;
                    case JsonValueKind.Number:
                        switch (code)
                        {
                            case TypeCode.String: return false;
                            case TypeCode.Boolean: result = v.GetDouble() != 0; return true;
                            case TypeCode.Single: result = (float)double.Parse(v.GetRawText(), NumberStyles.Float, Inv); return true;
                            case TypeCode.Double: result = double.Parse(v.GetRawText(), NumberStyles.Float, Inv); return true;
                            case TypeCode.Decimal: result = v.GetDecimal(); return true;
                            case TypeCode.UInt64: result = v.TryGetUInt64(out var u) ? u : Convert.ToUInt64(Math.Truncate(v.GetDouble())); return true;
                            default:
                                result = Convert.ChangeType(v.TryGetInt64(out var l) ? l : (long)Math.Truncate(v.GetDouble()), code, Inv);
                                return true;
                        }
                }
            }
            catch (OverflowException) { }
            catch (FormatException) { }
            result = null;
            return false;
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (typeCache.TryGetValue(name, out var cached)) return cached;
            var t = Type.GetType(name, false);
            if (t == null)
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    if ((t = asm.GetType(name, false)) != null) break;
            if (t != null) typeCache[name] = t;
            return t;
        }
    }
}
