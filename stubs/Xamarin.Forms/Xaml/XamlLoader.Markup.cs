// Stand-in for Xamarin.Forms: the XAML loader's markup extensions ({Binding}, {StaticResource}, {x:Static}, {x:Type}, {OnPlatform}).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        // A parsed "{Name arg, Key=value, ...}".
        sealed class Markup
        {
            public string Name;
            public readonly List<string> Positional = new List<string>();
            public readonly List<KeyValuePair<string, string>> Named = new List<KeyValuePair<string, string>>();
        }

        // An attribute value: "{...}" is a markup extension, anything else text to convert later.
        object ParseValue(string raw, XElement scope)
        {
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
                string token = ReadRaw(s, ref i, stopAtEquals: true);
                if (i < s.Length && s[i] == '=')
                {
                    i++;
                    SkipSpaces(s, ref i);
                    m.Named.Add(new KeyValuePair<string, string>(token.Trim(), ParseArgValue(s, ref i)));
                }
                else m.Positional.Add(token.Trim());
            }
        }

        // 'quoted' or bare text.
        static string ParseArgValue(string s, ref int i)
        {
            if (s[i] == '\'' || s[i] == '"')
            {
                char quote = s[i++];
                var sb = new StringBuilder();
                while (s[i] != quote) sb.Append(s[i++]);
                i++;
                return sb.ToString();
            }
            return ReadRaw(s, ref i, stopAtEquals: false).Trim();
        }

        // Up to the next ',' or '}' (or '=').
        static string ReadRaw(string s, ref int i, bool stopAtEquals)
        {
            var sb = new StringBuilder();
            while (i < s.Length && s[i] != ',' && s[i] != '}' && !(stopAtEquals && s[i] == '=')) sb.Append(s[i++]);
            return sb.ToString();
        }

        static void SkipSpaces(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        // The single positional argument, or the named one.
        static string Main(Markup m, string key, XElement scope)
        {
            if (m.Positional.Count > 0) return m.Positional[0];
            foreach (var kv in m.Named)
                if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            throw new XamlParseException("{" + m.Name + "} needs " + key, scope);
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

            if (IsX(nsName))
            {
                switch (name)
                {
                    case "Static": return StaticMember(Main(m, "Member", scope), scope);
                    case "Type": return ResolveTypeName(Main(m, "TypeName", scope), scope);
                }
            }
            else if (nsName == XfNs)
            {
                switch (name)
                {
                    // Only the path is taken, so named arguments such as Mode, Converter,
                    // StringFormat or Source are dropped, unlike Xamarin.Forms' {Binding}, which
                    // honours them.
                    case "Binding": return new Binding(Main(m, "Path", scope));
                    case "StaticResource": return LookupResource(Main(m, "Key", scope), scope);
                    case "OnPlatform": return OnPlatformValue(m, scope);
                }
            }
            // Any other extension fails here, whereas Xamarin.Forms also handles
            // {DynamicResource}, {TemplateBinding}, {x:Reference}, {x:Null} and custom
            // IMarkupExtension classes.
            throw new XamlParseException("Unknown markup extension {" + m.Name + "}", scope);
        }

        // {OnPlatform Android=..., iOS=..., Default=...}: the text (converted later to the target's type) for this platform.
        static string OnPlatformValue(Markup m, XElement scope)
        {
            string platform = Device.RuntimePlatform;
            foreach (var kv in m.Named)
                if (string.Equals(kv.Key, platform, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            foreach (var kv in m.Named)
                if (string.Equals(kv.Key, "Default", StringComparison.OrdinalIgnoreCase)) return kv.Value;
            throw new XamlParseException("{OnPlatform} has no value for " + platform, scope);
        }

        // "prefix:Type.Member": a static field, constant or property.
        static object StaticMember(string text, XElement scope)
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
