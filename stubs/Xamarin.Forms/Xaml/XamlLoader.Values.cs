// Stand-in for Xamarin.Forms: the XAML loader's type lookup (xmlns → CLR type) and value conversion (XAML text → typed values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        // ---- types -----------------------------------------------------------------------------------------------

        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type> { { "Double", typeof(double) } };

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        // Default xmlns → Xamarin.Forms; clr-namespace:N[;assembly=A] → N (the assembly part is ignored);
        // x: → the XAML language primitives.
        static Type ResolveType(string xmlns, string name, IXmlLineInfo li, Type[] typeArguments)
        {
            Type t = null;
            // Only x:Double resolves from the x: namespace in this stub; Xamarin.Forms also maps
            // x:String, x:Int32, x:Boolean, x:Object and other language primitives.
            if (IsX(xmlns)) XTypes.TryGetValue(name, out t);
            else
            {
                string ns = null;
                // The Forms xmlns maps only to the Xamarin.Forms namespace here; in Xamarin.Forms,
                // XmlnsDefinition attributes also bring other namespaces, such as
                // Xamarin.Forms.Shapes, under the same xmlns.
                if (xmlns == XfNs) ns = "Xamarin.Forms";
                else if (xmlns.StartsWith("clr-namespace:"))
                {
                    string clr = xmlns.Substring(xmlns.IndexOf(':') + 1);
                    int semi = clr.IndexOf(';');
                    ns = (semi >= 0 ? clr.Substring(0, semi) : clr).Trim();
                }
                string arity = typeArguments != null ? "`" + typeArguments.Length : "";
                if (ns != null) t = FindType(ns + "." + name + arity);
                if (t != null && typeArguments != null) t = t.MakeGenericType(typeArguments);
            }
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

        // Any loaded assembly, then the assemblies they reference (internal types too).
        static Type FindType(string fullName)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(fullName, out Type cached)) return cached;
                Type t = typeof(XamlLoader).Assembly.GetType(fullName)
                         ?? SearchLoaded(fullName) ?? (LoadReferenced() ? SearchLoaded(fullName) : null);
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

        static bool referencedLoaded;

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

        // ---- values ----------------------------------------------------------------------------------------------

        static XElement ScopeOf(IXmlLineInfo li) => li as XElement ?? (li as XAttribute)?.Parent;

        object Convert(object value, Type type, IXmlLineInfo li)
        {
            if (TryConvert(value, type, ScopeOf(li), out object result)) return result;
            throw new XamlParseException("Cannot convert " + (value is string s ? "\"" + s + "\"" : Describe(value)) + " into " + type.FullName, li);
        }

        bool TryConvert(object value, Type type, XElement scope, out object result)
        {
            result = value;
            if (type == null || type == typeof(object)) return true;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                result = null;
                return !type.IsValueType || underlying != null;
            }
            if (type.IsInstanceOfType(value)) return true;
            if (underlying != null) return TryConvert(value, underlying, scope, out result);
            if (value is string s)
            {
                try { return TryConvertString(s, type, scope, out result); }
                catch (XamlParseException) { throw; }
                catch (Exception) { result = null; return false; }
            }
            return TryImplicit(value, type, out result);
        }

        // op_Implicit on the target or the value's type (OnPlatform<double> → double ...).
        static bool TryImplicit(object value, Type type, out object result)
        {
            var owners = new List<Type> { type };
            for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType) owners.Add(t);
            foreach (Type owner in owners)
                foreach (MethodInfo m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (m.Name != "op_Implicit") continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value) && type.IsAssignableFrom(m.ReturnType))
                    {
                        result = m.Invoke(null, new[] { value });
                        return true;
                    }
                }
            result = null;
            return false;
        }

        /// <summary>
        /// Conversions are chosen here by fixed checks on the target type; Xamarin.Forms reads the
        /// [TypeConverter] attribute on the target type or property instead, so converters defined
        /// by the app are not used by this stub.
        /// </summary>
        bool TryConvertString(string s, Type type, XElement scope, out object result)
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
                if (!Enum.TryParse(type, text, true, out object ev)) return false;
                result = ev;
                return true;
            }
            if (type == typeof(bool))
            {
                if (!bool.TryParse(text, out bool b)) return false;
                result = b;
                return true;
            }
            if (type == typeof(double) || type == typeof(float))
            {
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                {
                    result = System.Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type == typeof(double) && Enum.TryParse(text, true, out NamedSize size))
                {
                    result = Device.GetNamedSize(size, typeof(Label));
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
            if (type == typeof(Brush))
            {
                result = new SolidColorBrush(Color.Parse(text));
                return true;
            }
            if (type == typeof(GridLength)) return TryGridLength(text, out result);
            if (TryStaticMember(text, type, out result)) return true;

            Type itemType = CollectionItemType(type);
            if (itemType != null && itemType != typeof(object))
                return TryCollection(text, type, itemType, scope, out result);

            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && type.IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType == typeof(string))
                {
                    result = m.Invoke(null, new object[] { s });
                    return true;
                }
            return TryCommaConstructor(text, type, scope, out result);
        }

        // "*", "2*", "40"
        static bool TryGridLength(string text, out object result)
        {
            result = null;
            // "Auto" is not accepted: it fails the double parse below and the conversion is
            // rejected, whereas Xamarin.Forms' GridLength converter turns it into GridLength.Auto.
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

        // Named static values of the type itself: LayoutOptions.CenterAndExpand ...
        static bool TryStaticMember(string name, Type type, out object result)
        {
            result = null;
            if (name.Length == 0 || !(char.IsLetter(name[0]) || name[0] == '_')) return false;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            FieldInfo f = type.GetField(name, flags);
            if (f != null && type.IsAssignableFrom(f.FieldType)) { result = f.GetValue(null); return true; }
            PropertyInfo p = type.GetProperty(name, flags);
            if (p != null && type.IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0) { result = p.GetValue(null); return true; }
            return false;
        }

        // "iOS, Android" → IList<string>.
        bool TryCollection(string text, Type type, Type itemType, XElement scope, out object result)
        {
            result = null;
            Type list = typeof(List<>).MakeGenericType(itemType);
            if (!type.IsAssignableFrom(list)) return false;
            var collection = (IList)Activator.CreateInstance(list);
            foreach (string part in text.Split(','))
            {
                if (!TryConvert(part.Trim(), itemType, scope, out object item)) return false;
                collection.Add(item);
            }
            result = collection;
            return true;
        }

        // "0,0,1,0.2" → Rectangle(4 doubles); "10,0" → Thickness(2); "top, 0" → ButtonContentLayout(ImagePosition, double).
        bool TryCommaConstructor(string text, Type type, XElement scope, out object result)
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
                    ok = (pt.IsPrimitive || pt.IsEnum) && TryConvert(parts[i], pt, scope, out args[i]);
                }
                if (ok) { result = ctor.Invoke(args); return true; }
            }
            return false;
        }
    }
}
