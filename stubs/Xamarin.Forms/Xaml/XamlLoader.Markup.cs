// Stand-in for Xamarin.Forms: the XAML loader's markup extensions ({Binding}, {StaticResource}, {x:Static}, {OnPlatform} ...).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        // A parsed "{Name arg, Key=value, ...}"; values are strings or nested Markup.
        sealed class Markup
        {
            public string Name;
            public readonly List<object> Positional = new List<object>();
            public readonly List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();
        }

        // An attribute value: "{}..." is literal text, "{...}" a markup extension, anything else text to convert later.
        object ParseValue(string raw, XElement scope)
        {
            if (raw.StartsWith("{}")) return raw.Substring(2);
            if (!raw.StartsWith("{")) return raw;
            int i = 0;
            Markup markup;
            try
            {
                markup = ParseMarkup(raw, ref i);
                SkipSpaces(raw, ref i);
                if (i != raw.Length) throw new FormatException("unexpected text after '}'");
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException)
            {
                throw new XamlParseException("Bad markup extension \"" + raw + "\": " + ex.Message, scope, ex);
            }
            return Evaluate(markup, scope);
        }

        static Markup ParseMarkup(string s, ref int i)
        {
            if (s[i] != '{') throw new FormatException("'{' expected");
            i++;
            SkipSpaces(s, ref i);
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',') i++;
            var m = new Markup { Name = s.Substring(start, i - start) };
            if (m.Name.Length == 0) throw new FormatException("markup extension name expected");
            while (true)
            {
                SkipSpaces(s, ref i);
                if (i >= s.Length) throw new FormatException("'}' expected");
                if (s[i] == '}') { i++; return m; }
                if (s[i] == ',') { i++; continue; }
                if (s[i] == '{' || s[i] == '\'' || s[i] == '"')
                {
                    m.Positional.Add(ParseArgValue(s, ref i));
                    continue;
                }
                string token = ReadRaw(s, ref i, stopAtEquals: true);
                if (i < s.Length && s[i] == '=')
                {
                    i++;
                    SkipSpaces(s, ref i);
                    m.Named.Add(new KeyValuePair<string, object>(token.Trim(), ParseArgValue(s, ref i)));
                }
                else m.Positional.Add(token.Trim());
            }
        }

        static object ParseArgValue(string s, ref int i)
        {
            if (s[i] == '{')
            {
                if (i + 1 < s.Length && s[i + 1] == '}')    // "{}" escape in front of literal text
                {
                    i += 2;
                    return ReadRaw(s, ref i, stopAtEquals: false).Trim();
                }
                return ParseMarkup(s, ref i);
            }
            if (s[i] == '\'' || s[i] == '"')
            {
                char quote = s[i++];
                var sb = new StringBuilder();
                while (s[i] != quote)
                {
                    if (s[i] == '\\' && i + 1 < s.Length) i++;
                    sb.Append(s[i++]);
                }
                i++;
                string text = sb.ToString();
                return text.StartsWith("{}") ? text.Substring(2) : text;
            }
            return ReadRaw(s, ref i, stopAtEquals: false).Trim();
        }

        // Up to the next ',' or '}' (or '='), honouring backslash escapes.
        static string ReadRaw(string s, ref int i, bool stopAtEquals)
        {
            var sb = new StringBuilder();
            while (i < s.Length && s[i] != ',' && s[i] != '}' && !(stopAtEquals && s[i] == '='))
            {
                if (s[i] == '\\' && i + 1 < s.Length) i++;
                sb.Append(s[i++]);
            }
            return sb.ToString();
        }

        static void SkipSpaces(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        object Arg(object value, XElement scope) => value is Markup m ? Evaluate(m, scope) : value;

        object Named(Markup m, string key, XElement scope)
        {
            foreach (var kv in m.Named)
                if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)) return Arg(kv.Value, scope);
            return null;
        }

        // The single positional argument, or the named one.
        string Main(Markup m, string key, XElement scope)
        {
            object value = m.Positional.Count > 0 ? Arg(m.Positional[0], scope) : Named(m, key, scope);
            if (value == null) throw new XamlParseException("{" + m.Name + "} needs " + key, scope);
            return value as string ?? value.ToString();
        }

        object Evaluate(Markup m, XElement scope)
        {
            string name = m.Name, prefix = "";
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                prefix = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            XNamespace ns = prefix.Length == 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(prefix);
            if (ns == null) throw new XamlParseException("Undeclared xmlns prefix '" + prefix + "' in {" + m.Name + "}", scope);
            string nsName = ns.NamespaceName;
            if (name.EndsWith("Extension") && name.Length > "Extension".Length && (IsX(nsName) || nsName == XfNs))
                name = name.Substring(0, name.Length - "Extension".Length);

            if (IsX(nsName))
            {
                switch (name)
                {
                    case "Static": return StaticMember(Main(m, "Member", scope), scope);
                    case "Type": return ResolveTypeName(Main(m, "TypeName", scope), scope);
                    case "Null": return null;
                    case "Reference": return FindName(Main(m, "Name", scope), scope);
                }
                throw new XamlParseException("Unknown markup extension {" + m.Name + "}", scope);
            }
            if (nsName == XfNs)
            {
                switch (name)
                {
                    case "Binding": return CreateBinding(m, scope);
                    case "StaticResource":
                    case "DynamicResource":
                        return LookupResource(Main(m, "Key", scope), scope);
                    case "OnPlatform": return OnPlatformValue(m, scope);
                    case "OnIdiom": return Named(m, "Phone", scope) ?? Named(m, "Default", scope) ?? Unset;
                    case "RelativeSource": return CreateRelativeSource(m, scope);
                    case "TemplateBinding": return CreateBinding(m, scope);
                }
            }

            // An app (or library) class: a new instance with the named values set; ProvideValue when it is a markup extension.
            Type type = TryResolveType(nsName, name + "Extension", null) ?? ResolveType(nsName, name, scope, null);
            object obj;
            if (m.Positional.Count > 0)
            {
                var args = new object[m.Positional.Count];
                for (int i = 0; i < args.Length; i++) args[i] = Arg(m.Positional[i], scope);
                obj = Construct(type, args, scope);
            }
            else obj = Activator.CreateInstance(type, nonPublic: true);
            foreach (var kv in m.Named)
            {
                Member member = ResolveMember(obj, null, kv.Key);
                if (member == null || member.Event != null)
                    throw new XamlParseException("No property " + kv.Key + " on " + type.FullName, scope);
                SetMember(obj, member, Arg(kv.Value, scope), scope);
            }
            return obj is IMarkupExtension me ? me.ProvideValue(ServiceProvider.Instance) : obj;
        }

        // {Binding Path, Mode=, Converter=, ConverterParameter=, StringFormat=, Source=, ...}
        Binding CreateBinding(Markup m, XElement scope)
        {
            var binding = new Binding();
            if (m.Positional.Count > 0) binding.Path = (string)Arg(m.Positional[0], scope);
            foreach (var kv in m.Named)
            {
                Member member = ResolveMember(binding, null, kv.Key);
                if (member == null) throw new XamlParseException("No property " + kv.Key + " on Binding", scope);
                SetMember(binding, member, Arg(kv.Value, scope), scope);
            }
            return binding;
        }

        // {OnPlatform Android=..., iOS=..., Default=...}: the text (converted later to the target's type) for this platform.
        object OnPlatformValue(Markup m, XElement scope)
        {
            string platform = Device.RuntimePlatform;
            foreach (var kv in m.Named)
                if (string.Equals(kv.Key, platform, StringComparison.OrdinalIgnoreCase)) return Arg(kv.Value, scope);
            foreach (var kv in m.Named)
                if (string.Equals(kv.Key, "Default", StringComparison.OrdinalIgnoreCase)) return Arg(kv.Value, scope);
            return Unset;
        }

        // {RelativeSource AncestorType={x:Type T}}: ancestor element of type T, or the ancestor binding context of type T.
        RelativeBindingSource CreateRelativeSource(Markup m, XElement scope)
        {
            object modeArg = m.Positional.Count > 0 ? Arg(m.Positional[0], scope) : Named(m, "Mode", scope);
            object typeArg = Named(m, "AncestorType", scope);
            object levelArg = Named(m, "AncestorLevel", scope);
            Type ancestorType = typeArg as Type ?? (typeArg is string tn ? ResolveTypeName(tn, scope) : null);
            int level = levelArg == null ? 1 : (int)Convert(levelArg, typeof(int), scope, null);
            RelativeBindingSourceMode mode;
            if (modeArg != null) mode = (RelativeBindingSourceMode)Convert(modeArg, typeof(RelativeBindingSourceMode), scope, null);
            else if (ancestorType == null) throw new XamlParseException("{RelativeSource} needs a Mode or an AncestorType", scope);
            else mode = typeof(Element).IsAssignableFrom(ancestorType) ? RelativeBindingSourceMode.FindAncestor : RelativeBindingSourceMode.FindAncestorBindingContext;
            return new RelativeBindingSource(mode, ancestorType, level);
        }

        // "prefix:Type.Member": a static field, constant, property or enum value.
        object StaticMember(string text, XElement scope)
        {
            int dot = text.LastIndexOf('.');
            if (dot <= 0) throw new XamlParseException("x:Static needs Type.Member, not \"" + text + "\"", scope);
            Type type = ResolveTypeName(text.Substring(0, dot), scope);
            string member = text.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            FieldInfo f = type.GetField(member, flags);
            if (f != null) return f.GetValue(null);
            PropertyInfo p = type.GetProperty(member, flags);
            if (p != null) return p.GetValue(null);
            throw new XamlParseException("No static member " + member + " on " + type.FullName, scope);
        }
    }
}
