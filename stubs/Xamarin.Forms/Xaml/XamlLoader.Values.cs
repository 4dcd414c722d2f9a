// Stand-in for Xamarin.Forms: the XAML loader's type lookup (xmlns → CLR type) and value conversion (XAML text → typed values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        // ---- types -----------------------------------------------------------------------------------------------

        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type>
        {
            { "Object", typeof(object) }, { "String", typeof(string) }, { "Boolean", typeof(bool) }, { "Char", typeof(char) },
            { "Byte", typeof(byte) }, { "SByte", typeof(sbyte) }, { "Int16", typeof(short) }, { "UInt16", typeof(ushort) },
            { "Int32", typeof(int) }, { "UInt32", typeof(uint) }, { "Int64", typeof(long) }, { "UInt64", typeof(ulong) },
            { "Single", typeof(float) }, { "Double", typeof(double) }, { "Decimal", typeof(decimal) },
            { "TimeSpan", typeof(TimeSpan) }, { "DateTime", typeof(DateTime) }, { "Uri", typeof(Uri) },
        };

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        // Default xmlns → Xamarin.Forms(.Xaml); clr-namespace:N[;assembly=A] → N (the assembly part is ignored);
        // x: → the XAML language primitives. Null when not found.
        static Type TryResolveType(string xmlns, string name, Type[] typeArguments)
        {
            if (IsX(xmlns)) return XTypes.TryGetValue(name, out Type x) ? x : null;
            string[] namespaces;
            if (xmlns == XfNs) namespaces = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml" };
            else if (xmlns.StartsWith("clr-namespace:") || xmlns.StartsWith("using:"))
            {
                string clr = xmlns.Substring(xmlns.IndexOf(':') + 1);
                int semi = clr.IndexOf(';');
                namespaces = new[] { (semi >= 0 ? clr.Substring(0, semi) : clr).Trim() };
            }
            else return null;
            string arity = typeArguments != null && typeArguments.Length > 0 ? "`" + typeArguments.Length : "";
            foreach (string ns in namespaces)
            {
                Type t = FindType(ns + "." + name + arity);
                if (t != null) return arity.Length > 0 ? t.MakeGenericType(typeArguments) : t;
            }
            return null;
        }

        static Type ResolveType(string xmlns, string name, IXmlLineInfo li, Type[] typeArguments)
        {
            Type t = TryResolveType(xmlns, name, typeArguments);
            if (t == null) throw new XamlParseException("Type " + name + " not found in xmlns " + xmlns, li);
            return t;
        }

        // "prefix:Name" or "Name" (default xmlns) as seen from scope.
        static Type ResolveTypeName(string qualified, XElement scope)
        {
            qualified = qualified.Trim();
            int colon = qualified.IndexOf(':');
            string prefix = colon < 0 ? "" : qualified.Substring(0, colon);
            XNamespace ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(prefix);
            if (ns == null) throw new XamlParseException("Undeclared xmlns prefix '" + prefix + "'", scope);
            return ResolveType(ns.NamespaceName, qualified.Substring(colon + 1), scope, null);
        }

        static Type[] TypeArguments(XElement el)
        {
            XAttribute a = XAttr(el, "TypeArguments");
            return a == null ? null : a.Value.Split(',').Select(t => ResolveTypeName(t, el)).ToArray();
        }

        // Any loaded assembly, then the assemblies they reference, then the .dll files next to the app (internal types too).
        static Type FindType(string fullName)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(fullName, out Type cached)) return cached;
                Type t = typeof(XamlLoader).Assembly.GetType(fullName)
                         ?? SearchLoaded(fullName) ?? (LoadReferenced() ? SearchLoaded(fullName) : null)
                         ?? (LoadLocalFiles() ? SearchLoaded(fullName) : null);
                typeCache[fullName] = t;
                return t;
            }
        }

        static Type SearchLoaded(string fullName)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(fullName, false);
                if (t != null) return t;
            }
            return null;
        }

        static bool IsFramework(string name)
            => name == "mscorlib" || name == "netstandard" || name.StartsWith("System") || name.StartsWith("Microsoft.");

        static bool referencedLoaded, filesLoaded;

        static bool LoadReferenced()
        {
            if (referencedLoaded) return false;
            referencedLoaded = true;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || IsFramework(a.GetName().Name)) continue;
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                    if (!IsFramework(r.Name)) { try { Assembly.Load(r); } catch (Exception) { } }
            }
            return true;
        }

        static bool LoadLocalFiles()
        {
            if (filesLoaded) return false;
            filesLoaded = true;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            string dir = AppContext.BaseDirectory;
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return true;
            foreach (string file in Directory.GetFiles(dir, "*.dll"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (IsFramework(name) || loaded.Contains(name) || name.StartsWith("xunit")) continue;
                try { Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch (Exception) { }
            }
            return true;
        }

        // ---- values ----------------------------------------------------------------------------------------------

        static XElement ScopeOf(IXmlLineInfo li) => li as XElement ?? (li as XAttribute)?.Parent;

        // elementType: the type of the element the value is for (named font sizes depend on it).
        object Convert(object value, Type type, IXmlLineInfo li, Type elementType)
        {
            if (TryConvert(value, type, ScopeOf(li), elementType, out object result)) return result;
            throw new XamlParseException("Cannot convert " + (value is string s ? "\"" + s + "\"" : Describe(value)) + " into " + type.FullName, li);
        }

        object ConvertString(string text, Type type, XElement scope, Type elementType) => Convert(text, type, scope, elementType);

        bool TryConvert(object value, Type type, XElement scope, Type elementType, out object result) => TryConvert(value, type, scope, elementType, out result, 0);

        bool TryConvert(object value, Type type, XElement scope, Type elementType, out object result, int depth)
        {
            result = value;
            if (type == null || type == typeof(object)) return true;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null || (underlying != null && value is string e && (e.Length == 0 || e == "null")))
            {
                result = null;
                return !type.IsValueType || underlying != null;
            }
            if (type.IsInstanceOfType(value)) return true;
            if (underlying != null) return TryConvert(value, underlying, scope, elementType, out result, depth);
            if (value is string s)
            {
                try { return TryConvertString(s, type, scope, elementType, out result); }
                catch (XamlParseException) { throw; }
                catch (Exception) { result = null; return false; }
            }
            if (depth < 2 && TryImplicit(value, type, scope, elementType, out result, depth)) return true;
            try
            {
                if (type == typeof(string)) { result = System.Convert.ToString(value, CultureInfo.InvariantCulture); return true; }
                if (type.IsEnum && value is IConvertible && value.GetType().IsPrimitive) { result = Enum.ToObject(type, value); return true; }
                if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal)))
                {
                    result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception) { }
            result = null;
            return false;
        }

        // op_Implicit on the target or the value's type (OnPlatform<double> → double, Color → Brush ...).
        bool TryImplicit(object value, Type type, XElement scope, Type elementType, out object result, int depth)
        {
            var owners = new List<Type> { type };
            for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType) owners.Add(t);
            MethodInfo indirect = null;
            foreach (Type owner in owners)
                foreach (MethodInfo m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (m.Name != "op_Implicit") continue;
                    var ps = m.GetParameters();
                    if (ps.Length != 1 || !ps[0].ParameterType.IsInstanceOfType(value)) continue;
                    if (type.IsAssignableFrom(m.ReturnType))
                    {
                        result = m.Invoke(null, new[] { value });
                        return true;
                    }
                    if (owner != type && indirect == null) indirect = m;
                }
            if (indirect != null)
                return TryConvert(indirect.Invoke(null, new[] { value }), type, scope, elementType, out result, depth + 1);
            result = null;
            return false;
        }

        bool TryConvertString(string s, Type type, XElement scope, Type elementType, out object result)
        {
            result = null;
            string text = s.Trim();
            if (type == typeof(string)) { result = s; return true; }
            if (type == typeof(Type))
            {
                if (scope == null || text.Length == 0) return false;
                result = ResolveTypeName(text, scope);
                return true;
            }
            if (type.IsEnum)
            {
                string name = StripTypePrefix(text, type).Replace('|', ',');
                if (!Enum.TryParse(type, name, true, out object ev)) return false;
                result = ev;
                return true;
            }
            if (type == typeof(bool))
            {
                if (!bool.TryParse(text, out bool b)) return false;
                result = b;
                return true;
            }
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
            {
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                {
                    result = System.Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type == typeof(double) && Enum.TryParse(StripTypePrefix(text, typeof(NamedSize)), true, out NamedSize size))
                {
                    result = Device.GetNamedSize(size, elementType ?? typeof(Label));
                    return true;
                }
                return false;
            }
            if (type.IsPrimitive)
            {
                result = System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(Color)) { result = Color.Parse(text); return true; }
            if (typeof(Brush).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(SolidColorBrush)))
            {
                result = new SolidColorBrush(Color.Parse(text));
                return true;
            }
            if (type == typeof(GridLength)) return TryGridLength(text, out result);
            if (type == typeof(RowDefinition) || type == typeof(ColumnDefinition))
            {
                if (!TryGridLength(text, out object gl)) return false;
                result = type == typeof(RowDefinition) ? (object)new RowDefinition((GridLength)gl) : new ColumnDefinition((GridLength)gl);
                return true;
            }
            if (TryStaticMember(text, type, out result)) return true;

            Type itemType = CollectionItemType(type);
            if (itemType != null && itemType != typeof(object))
                return TryCollection(text, type, itemType, scope, elementType, out result);

            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && type.IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType == typeof(string))
                {
                    result = m.Invoke(null, new object[] { s });
                    return true;
                }
            if (type == typeof(Uri)) { result = new Uri(text, UriKind.RelativeOrAbsolute); return true; }
            if (type == typeof(TimeSpan)) { result = TimeSpan.Parse(text, CultureInfo.InvariantCulture); return true; }
            if (type == typeof(DateTime)) { result = DateTime.Parse(text, CultureInfo.InvariantCulture); return true; }
            if (TryCommaConstructor(text, type, scope, elementType, out result)) return true;

            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null && type.IsAssignableFrom(parse.ReturnType)) { result = parse.Invoke(null, new object[] { text }); return true; }
            ConstructorInfo ctor = type.GetConstructor(new[] { typeof(string) });
            if (ctor != null) { result = ctor.Invoke(new object[] { s }); return true; }
            return false;
        }

        static string StripTypePrefix(string text, Type type)
            => text.StartsWith(type.Name + ".", StringComparison.OrdinalIgnoreCase) ? text.Substring(type.Name.Length + 1) : text;

        // "*", "2*", "40", "Auto"
        static bool TryGridLength(string text, out object result)
        {
            result = null;
            if (string.Equals(text, "auto", StringComparison.OrdinalIgnoreCase)) { result = GridLength.Auto; return true; }
            if (text.EndsWith("*"))
            {
                string n = text.Substring(0, text.Length - 1).Trim();
                double stars = 1;
                if (n.Length > 0 && !double.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out stars)) return false;
                result = new GridLength(stars, GridUnitType.Star);
                return true;
            }
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double abs)) return false;
            result = new GridLength(abs, GridUnitType.Absolute);
            return true;
        }

        // Named static values of the type itself: LayoutOptions.CenterAndExpand, GridLength.Auto ...
        static bool TryStaticMember(string text, Type type, out object result)
        {
            result = null;
            string name = StripTypePrefix(text, type);
            if (name.Length == 0 || !(char.IsLetter(name[0]) || name[0] == '_')) return false;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            FieldInfo f = type.GetField(name, flags);
            if (f != null && type.IsAssignableFrom(f.FieldType)) { result = f.GetValue(null); return true; }
            PropertyInfo p = type.GetProperty(name, flags);
            if (p != null && type.IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0) { result = p.GetValue(null); return true; }
            return false;
        }

        // "25*,60*" → RowDefinitionCollection; "iOS, Android" → IList<string>.
        bool TryCollection(string text, Type type, Type itemType, XElement scope, Type elementType, out object result)
        {
            result = null;
            object collection;
            if (type.IsInterface || type.IsAbstract)
            {
                Type list = typeof(List<>).MakeGenericType(itemType);
                if (!type.IsAssignableFrom(list)) return false;
                collection = Activator.CreateInstance(list);
            }
            else if (type.GetConstructor(Type.EmptyTypes) != null) collection = Activator.CreateInstance(type);
            else return false;
            MethodInfo add = FindAdd(collection.GetType(), itemType);
            if (add == null) return false;
            foreach (string part in text.Split(','))
            {
                if (!TryConvert(part.Trim(), itemType, scope, elementType, out object item)) return false;
                add.Invoke(collection, new[] { item });
            }
            result = collection;
            return true;
        }

        // "0,0,1,0.2" → Rectangle(4 doubles); "10,0" → Thickness(2); "top, 0" → ButtonContentLayout(ImagePosition, double).
        bool TryCommaConstructor(string text, Type type, XElement scope, Type elementType, out object result)
        {
            result = null;
            string[] parts = text.Split(',').Select(p => p.Trim()).ToArray();
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                var ps = ctor.GetParameters();
                if (ps.Length != parts.Length) continue;
                var args = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    Type pt = ps[i].ParameterType;
                    ok = (pt.IsPrimitive || pt.IsEnum || pt == typeof(decimal)) && TryConvert(parts[i], pt, scope, elementType, out args[i]);
                }
                if (ok) { result = ctor.Invoke(args); return true; }
            }
            return false;
        }
    }
}
