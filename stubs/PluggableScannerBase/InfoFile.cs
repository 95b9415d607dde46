// Stand-in for the scanner host's plug-in SDK (PluggableScannerBase): writes and reads the [InfoField]
// members of a scanner or scan as the elements of an XML info file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace PluggableScannerBase
{
    internal static class InfoFile
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static IEnumerable<Tuple<MemberInfo, InfoFieldAttribute>> Fields(object o)
        {
            for (var t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetFields(Members).Cast<MemberInfo>().Concat(t.GetProperties(Members)))
                {
                    var a = m.GetCustomAttribute<InfoFieldAttribute>();
                    if (a != null) yield return Tuple.Create(m, a);
                }
        }

        private static Type TypeOf(MemberInfo m)
        {
            return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
        }

        private static object GetValue(MemberInfo m, object o)
        {
            return m is FieldInfo ? ((FieldInfo)m).GetValue(o) : ((PropertyInfo)m).GetValue(o);
        }

        private static void SetValue(MemberInfo m, object o, object value)
        {
            if (m is FieldInfo) ((FieldInfo)m).SetValue(o, value);
            else if (((PropertyInfo)m).CanWrite) ((PropertyInfo)m).SetValue(o, value);
        }

        private static string Text(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Type ItemType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        public static void Write(object o, string rootName, Stream stream)
        {
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement(rootName));
            foreach (var f in Fields(o))
            {
                var element = root.AppendChild(doc.CreateElement(f.Item2.name));
                var value = GetValue(f.Item1, o);
                if (f.Item2.itemName == null)
                    element.InnerText = Text(value);
                else if (value != null)
                    foreach (var item in (IEnumerable)value)
                    {
                        var e = (XmlElement)element.AppendChild(doc.CreateElement(f.Item2.itemName));
                        if (item == null) e.SetAttribute("null", "true");
                        else e.InnerText = Text(item);
                    }
            }
            doc.Save(stream);
        }

        /// <summary>Sets the members found in the file; false if it is no XML with the given root.</summary>
        public static bool Read(object o, string rootName, Stream stream)
        {
            var doc = new XmlDocument();
            try
            {
                doc.Load(stream);
            }
            catch (XmlException)
            {
                return false;
            }
            if (doc.DocumentElement == null || doc.DocumentElement.Name != rootName) return false;
            foreach (var f in Fields(o))
            {
                var element = doc.DocumentElement[f.Item2.name];
                if (element == null) continue;
                var type = TypeOf(f.Item1);
                try
                {
                    if (f.Item2.itemName == null)
                    {
                        SetValue(f.Item1, o, Parse(element.InnerText, type));
                        continue;
                    }
                    var items = element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == f.Item2.itemName)
                        .Select(e => e.HasAttribute("null") ? null : Parse(e.InnerText, ItemType(type))).ToList();
                    var current = GetValue(f.Item1, o);
                    if (type.IsArray)
                    {
                        var array = current as Array;
                        if (array == null || array.Length != items.Count) array = Array.CreateInstance(type.GetElementType(), items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                        SetValue(f.Item1, o, array);
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (var item in items) list.Add(item);
                        SetValue(f.Item1, o, list);
                    }
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
