// Stand-in for Xamarin.Forms: the XAML loader (LoadFromXaml).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        // Finds the embedded .xaml whose x:Class is callingType and builds its tree into view.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            callingType = callingType ?? view.GetType();
            // The stub finds the XAML by reading every embedded resource ending in .xaml and
            // matching its root x:Class attribute, whereas Xamarin.Forms looks the resource up
            // through the XamlResourceIdAttribute entries its build adds to the assembly, which
            // map each resource to its type.
            string xaml = XamlResources.Find(callingType);
            if (xaml == null)
                throw new XamlParseException("No embedded .xaml resource with x:Class=\"" + callingType.FullName + "\" in assembly " + callingType.Assembly.GetName().Name);
            XamlLoader.Load(view, xaml);
            return view;
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(Position(xmlInfo) + message, innerException) { }

        static string Position(IXmlLineInfo li) => li != null && li.HasLineInfo() ? "Position " + li.LineNumber + ":" + li.LinePosition + ". " : "";
    }

    // Maps x:Class names to the .xaml text embedded in an assembly (found by scanning its .xaml resources).
    static class XamlResources
    {
        static readonly Dictionary<Assembly, Dictionary<string, string>> byAssembly = new Dictionary<Assembly, Dictionary<string, string>>();

        public static string Find(Type type)
        {
            Dictionary<string, string> map;
            lock (byAssembly)
            {
                if (!byAssembly.TryGetValue(type.Assembly, out map))
                    byAssembly[type.Assembly] = map = Scan(type.Assembly);
            }
            return map.TryGetValue(type.FullName, out var xaml) ? xaml : null;
        }

        static Dictionary<string, string> Scan(Assembly assembly)
        {
            var map = new Dictionary<string, string>();
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (!name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)) continue;
                string text;
                using (var stream = assembly.GetManifestResourceStream(name))
                using (var reader = new StreamReader(stream))
                    text = reader.ReadToEnd();
                string cls = ReadClass(text);
                // When two .xaml resources declare the same x:Class, this stub keeps the first one
                // that GetManifestResourceNames returns and ignores the rest, and a resource whose
                // text is not well-formed XML is skipped. Xamarin.Forms instead picks the resource
                // through its XamlResourceIdAttribute mapping.
                if (cls != null && !map.ContainsKey(cls)) map[cls] = text;
            }
            return map;
        }

        static string ReadClass(string text)
        {
            try
            {
                using (var reader = XmlReader.Create(new StringReader(text)))
                {
                    reader.MoveToContent();
                    return reader.GetAttribute("Class", XamlLoader.X2009);
                }
            }
            catch (XmlException) { return null; }
        }
    }

    // Builds an object tree from XAML by reflection. One instance per name scope (the page, or one template body).
    sealed partial class XamlLoader
    {
        internal const string XfNs = "http://xamarin.com/schemas/2014/forms";
        internal const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";

        readonly object root;               // the x:Class instance: event handlers live here
        readonly INameScope nameScope;
        readonly List<object> ancestors;    // objects being built, outermost first (template bodies start with the captured chain)

        XamlLoader(object root, INameScope nameScope, List<object> ancestors)
        {
            this.root = root;
            this.nameScope = nameScope;
            this.ancestors = ancestors;
        }

        internal static void Load(object view, string xaml)
        {
            XDocument doc;
            try { doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo); }
            catch (XmlException ex) { throw new XamlParseException(ex.Message, ex); }
            var scope = new NameScope();
            if (view is BindableObject bo) NameScope.SetNameScope(bo, scope);
            new XamlLoader(view, scope, new List<object>()).Populate(view, doc.Root);
            if (view is VisualElement ve) ve.ApplyImplicitStyles();   // the page's own and its children's implicit styles
        }

        static bool IsX(string ns) => ns == X2009;
        static XAttribute XAttr(XElement el, string name) => el.Attribute(XName.Get(name, X2009));
        static bool IsPropertyElement(XElement el) => el.Name.LocalName.IndexOf('.') > 0;

        static string Text(XElement el)
        {
            string text = string.Concat(el.Nodes().OfType<XText>().Select(t => t.Value));
            return text.Trim();
        }

        // ---- objects -------------------------------------------------------------------------------------------

        object CreateObject(XElement el)
        {
            string ns = el.Name.NamespaceName, local = el.Name.LocalName;
            if (ns == XfNs)
            {
                switch (local)
                {
                    case "StaticResource": return LookupResource(RequiredAttr(el, "Key"), el);
                    case "DataTemplate": return CreateDataTemplate(el);
                    case "Style": return CreateStyle(el);
                    case "ResourceDictionary": return CreateResourceDictionary(el);
                }
            }

            Type type = ResolveType(ns, local, el, TypeArguments(el));
            string text = Text(el);
            if (!el.HasElements && text.Length > 0 && ContentPropertyName(type) == null)
                return Convert(text, type, el);

            object obj;
            XElement args = el.Element(XName.Get("Arguments", X2009));
            try
            {
                obj = args != null ? Construct(type, args.Elements().Select(CreateObject).ToArray(), el)
                                   : Activator.CreateInstance(type, nonPublic: true);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                if (ex.InnerException is XamlParseException) throw ex.InnerException;
                throw new XamlParseException("Creating " + type.FullName + " failed: " + ex.InnerException.Message, el, ex.InnerException);
            }
            catch (MissingMethodException ex)
            {
                throw new XamlParseException("No parameterless constructor for " + type.FullName, el, ex);
            }

            Populate(obj, el);
            if (IsOnPlatform(type)) ConvertOnValues(obj, type.GetGenericArguments()[0], el);
            if (obj is IMarkupExtension me) obj = me.ProvideValue(null);
            return obj;
        }

        object Construct(Type type, object[] args, XElement el)
        {
            foreach (var ctor in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var ps = ctor.GetParameters();
                if (ps.Length != args.Length) continue;
                var converted = new object[args.Length];
                bool ok = true;
                for (int i = 0; i < args.Length && ok; i++)
                    ok = TryConvert(args[i], ps[i].ParameterType, el, out converted[i]);
                if (ok) return ctor.Invoke(converted);
            }
            throw new XamlParseException("No constructor of " + type.FullName + " takes the " + args.Length + " x:Arguments given", el);
        }

        // Sets the attributes and child elements of el on obj (obj is either new, or the x:Class root).
        void Populate(object obj, XElement el)
        {
            ancestors.Add(obj);
            try
            {
                XAttribute name = XAttr(el, "Name");
                if (name != null) RegisterName(name.Value, obj, el);

                // Style goes first so that the element's own values (set after) win over the style's.
                XAttribute styleAttr = el.Attribute("Style");
                XElement styleEl = el.Elements().FirstOrDefault(c => IsPropertyElement(c) && c.Name.LocalName.EndsWith(".Style")
                                                                     && OwnerIsTypeOf(c, obj));
                if (styleAttr != null) SetAttribute(obj, el, styleAttr);
                if (styleEl != null) ApplyPropertyElement(obj, styleEl);

                foreach (XAttribute attr in el.Attributes())
                    if (attr != styleAttr) SetAttribute(obj, el, attr);

                foreach (XElement child in el.Elements())
                {
                    if (child == styleEl) continue;
                    if (IsX(child.Name.NamespaceName) && child.Name.LocalName == "Arguments") continue;
                    if (IsPropertyElement(child)) ApplyPropertyElement(obj, child);
                    else AddContent(obj, el, child);
                }

            }
            finally
            {
                ancestors.RemoveAt(ancestors.Count - 1);
            }
        }

        bool OwnerIsTypeOf(XElement propertyElement, object obj)
        {
            string local = propertyElement.Name.LocalName;
            Type owner = ResolveType(propertyElement.Name.NamespaceName, local.Substring(0, local.LastIndexOf('.')), propertyElement, null);
            return owner.IsInstanceOfType(obj);
        }

        void RegisterName(string name, object obj, XElement el)
        {
            try { nameScope.RegisterName(name, obj); }
            catch (ArgumentException ex) { throw new XamlParseException(ex.Message, el, ex); }
            if (obj is Element e && string.IsNullOrEmpty(e.StyleId)) e.StyleId = name;
        }

        static string RequiredAttr(XElement el, string name)
        {
            XAttribute a = el.Attribute(name);
            if (a == null) throw new XamlParseException("<" + el.Name.LocalName + "> needs the attribute " + name, el);
            return a.Value;
        }

        // ---- attributes, property elements, content --------------------------------------------------------------

        void SetAttribute(object obj, XElement el, XAttribute attr)
        {
            if (attr.IsNamespaceDeclaration) return;
            string ns = attr.Name.NamespaceName, local = attr.Name.LocalName;
            if (IsX(ns)) return;                                   // x:Name (done), x:Class, x:Key, x:TypeArguments, x:DataType ...
            int dot = local.LastIndexOf('.');
            if (ns.Length > 0 && dot < 0) return;                  // design-time / ignorable attributes (d:, mc:)

            Type owner = null;
            string prop = local;
            if (dot > 0)
            {
                owner = ResolveType(ns.Length > 0 ? ns : el.GetDefaultNamespace().NamespaceName, local.Substring(0, dot), attr, null);
                prop = local.Substring(dot + 1);
            }

            Member m = ResolveMember(obj, owner, prop);
            if (m == null && owner == null && IsOnPlatform(obj.GetType()))
            {
                AddPlatformValue(obj, prop, ParseValue(attr.Value, el));
                return;
            }
            if (m == null)
                throw new XamlParseException("No property, bindable property, or event found for '" + local + "' on " + obj.GetType().FullName, attr);
            if (m.Event != null)
            {
                ConnectEvent(obj, m.Event, attr.Value, attr);
                return;
            }
            SetMember(obj, m, ParseValue(attr.Value, el), attr);
        }

        void ApplyPropertyElement(object obj, XElement propEl)
        {
            string local = propEl.Name.LocalName;
            int dot = local.LastIndexOf('.');
            Type owner = ResolveType(propEl.Name.NamespaceName, local.Substring(0, dot), propEl, null);
            string prop = local.Substring(dot + 1);
            Member m = ResolveMember(obj, owner, prop);
            if (m == null)
                throw new XamlParseException("No property or bindable property found for '" + local + "' on " + obj.GetType().FullName, propEl);

            var children = propEl.Elements().ToList();
            foreach (XElement child in children)
                AssignOrAdd(obj, m, CreateObject(child), child, children.Count > 1);
        }

        void AddContent(object obj, XElement el, XElement child)
        {
            Member content = ContentMember(obj, el);
            if (content == null) throw new XamlParseException(obj.GetType().FullName + " has no content property for <" + child.Name.LocalName + ">", child);
            AssignOrAdd(obj, content, CreateObject(child), child, el.Elements().Count(c => !IsPropertyElement(c)) > 1);
        }

        // A value for a property: collections (get-only or not matching the value) get the value added, others are set.
        void AssignOrAdd(object obj, Member m, object value, XElement el, bool several)
        {
            bool assignable = value == null ? !m.ValueType.IsValueType : IsAssignableOrConvertible(value, m.ValueType);
            if (IsCollection(m.ValueType) && (several || !assignable || !m.CanWrite))
            {
                object collection = m.GetValue(obj);
                if (collection != null && TryAddToCollection(collection, value, el)) return;
                throw new XamlParseException("Cannot add " + Describe(value) + " to " + m.Name, el);
            }
            if (several) throw new XamlParseException("Property " + m.Name + " takes a single value", el);
            SetMember(obj, m, value, el);
        }

        bool IsAssignableOrConvertible(object value, Type type) => type.IsInstanceOfType(value) || TryConvert(value, type, null, out _);

        bool TryAddToCollection(object collection, object value, XElement el)
        {
            Type itemType = CollectionItemType(collection.GetType());
            if (itemType != null)
            {
                MethodInfo add = FindAdd(collection.GetType(), itemType);
                if (add != null)
                {
                    add.Invoke(collection, new[] { Convert(value, itemType, el) });
                    return true;
                }
            }
            return false;
        }

        static MethodInfo FindAdd(Type type, Type itemType)
        {
            foreach (Type iface in type.GetInterfaces())
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(ICollection<>) && iface.GetGenericArguments()[0] == itemType)
                    return iface.GetMethod("Add");
            return type.GetMethod("Add", new[] { itemType });
        }

        internal static Type CollectionItemType(Type type)
        {
            if (type == typeof(string)) return null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ICollection<>)) return type.GetGenericArguments()[0];
            foreach (Type iface in type.IsInterface ? type.GetInterfaces().Concat(new[] { type }) : type.GetInterfaces())
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(ICollection<>)) return iface.GetGenericArguments()[0];
            return typeof(IList).IsAssignableFrom(type) ? typeof(object) : null;
        }

        static bool IsCollection(Type type) => CollectionItemType(type) != null;

        // ---- members ---------------------------------------------------------------------------------------------

        internal sealed class Member
        {
            public string Name;
            public BindableProperty Property;   // set through SetValue/SetBinding when present
            public PropertyInfo Clr;
            public EventInfo Event;
            public Type ValueType;

            public bool CanWrite => Property != null || (Clr != null && Clr.GetSetMethod() != null);

            public object GetValue(object target)
            {
                if (Clr != null) return Clr.GetValue(target);
                return Property != null && target is BindableObject bo ? bo.GetValue(Property) : null;
            }
        }

        // Owner null: a plain member of target. Owner given ("Grid.Row", "NavigationPage.IconImageSource"): the owner's
        // bindable property (attached or inherited), else the target's own member when the target is an owner.
        internal static Member ResolveMember(object target, Type owner, string name)
        {
            Type t = target.GetType();
            if (owner == null || owner.IsAssignableFrom(t))
            {
                BindableProperty bp = FindBindableProperty(t, name);
                PropertyInfo pi = FindProperty(t, name);
                if (bp != null || pi != null)
                    return new Member { Name = name, Property = target is BindableObject ? bp : null, Clr = pi, ValueType = PropertyType(pi, bp) };
                EventInfo ev = t.GetEvent(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (ev != null) return new Member { Name = name, Event = ev, ValueType = ev.EventHandlerType };
            }
            if (owner != null && target is BindableObject)
            {
                BindableProperty bp = FindBindableProperty(owner, name);
                if (bp != null) return new Member { Name = owner.Name + "." + name, Property = bp, ValueType = bp.ReturnType };
            }
            return null;
        }

        static Type PropertyType(PropertyInfo pi, BindableProperty bp)
        {
            if (pi != null && (bp == null || bp.ReturnType == typeof(object) || bp.ReturnType.IsAssignableFrom(pi.PropertyType))) return pi.PropertyType;
            return bp != null ? bp.ReturnType : pi.PropertyType;
        }

        internal static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && typeof(BindableProperty).IsAssignableFrom(f.FieldType)) return (BindableProperty)f.GetValue(null);
            }
            return null;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        void SetMember(object target, Member m, object value, IXmlLineInfo li)
        {
            try
            {
                if (value is Binding binding && m.ValueType != typeof(Binding))
                {
                    if (m.Property != null)
                    {
                        ((BindableObject)target).SetBinding(m.Property, binding);
                        return;
                    }
                    if (m.ValueType != typeof(object))
                        throw new XamlParseException("Cannot bind " + m.Name + ": it is not a bindable property", li);
                }
                object converted = Convert(value, m.ValueType, li);
                if (m.Property != null)
                {
                    ((BindableObject)target).SetValue(m.Property, converted);
                    return;
                }
                if (m.Clr != null && m.Clr.GetSetMethod() != null)
                {
                    m.Clr.SetValue(target, converted);
                    return;
                }
                throw new XamlParseException("Property " + m.Name + " of " + target.GetType().FullName + " is read-only", li);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw new XamlParseException("Setting " + m.Name + " failed: " + ex.InnerException.Message, li, ex.InnerException);
            }
        }

        Member ContentMember(object obj, IXmlLineInfo li)
        {
            string name = ContentPropertyName(obj.GetType());
            if (name == null) return null;
            Member m = ResolveMember(obj, null, name);
            if (m == null) throw new XamlParseException("Content property " + name + " not found on " + obj.GetType().FullName, li);
            return m;
        }

        static string ContentPropertyName(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (CustomAttributeData a in t.GetCustomAttributesData())
                    if (a.AttributeType.Name == "ContentPropertyAttribute" && a.ConstructorArguments.Count == 1)
                        return a.ConstructorArguments[0].Value as string;
            return null;
        }

        // Clicked="OnLogin": a method of the x:Class instance (private too; parameters may be base types of the event's).
        void ConnectEvent(object target, EventInfo ev, string handlerName, IXmlLineInfo li)
        {
            MethodInfo invoke = ev.EventHandlerType.GetMethod("Invoke");
            var eventParams = invoke.GetParameters();
            for (Type t = root.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != handlerName) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length != eventParams.Length || mi.ReturnType != invoke.ReturnType) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++) ok = ps[i].ParameterType.IsAssignableFrom(eventParams[i].ParameterType);
                    if (!ok) continue;
                    Delegate handler = Delegate.CreateDelegate(ev.EventHandlerType, root, mi);
                    ev.GetAddMethod(true).Invoke(target, new object[] { handler });
                    return;
                }
            }
            throw new XamlParseException("No method " + handlerName + " with a signature matching " + ev.Name + " (" + ev.EventHandlerType.Name + ") on " + root.GetType().FullName, li);
        }

        // ---- resources, styles, templates, OnPlatform -------------------------------------------------------------

        ResourceDictionary CreateResourceDictionary(XElement el)
        {
            var rd = new ResourceDictionary();
            ancestors.Add(rd);
            try
            {
                foreach (XAttribute attr in el.Attributes()) SetAttribute(rd, el, attr);
                foreach (XElement child in el.Elements()) AddResource(rd, child);
            }
            finally { ancestors.RemoveAt(ancestors.Count - 1); }
            return rd;
        }

        void AddResource(ResourceDictionary rd, XElement el)
        {
            XAttribute key = XAttr(el, "Key");
            object value = CreateObject(el);
            if (key != null) rd.Add(key.Value, value);
            else if (value is Style style && style.TargetType != null) rd[style.TargetType.FullName] = style;
            else throw new XamlParseException("Resources in a ResourceDictionary need an x:Key (<" + el.Name.LocalName + ">)", el);
        }

        // StaticResource: dictionaries and element Resources up the chain being built, then Application.Current.
        object LookupResource(string key, IXmlLineInfo li)
        {
            if (TryLookupResource(key, out object value)) return value;
            throw new XamlParseException("StaticResource not found for key " + key, li);
        }

        bool TryLookupResource(string key, out object value)
        {
            for (int i = ancestors.Count - 1; i >= 0; i--)
            {
                ResourceDictionary rd = ancestors[i] as ResourceDictionary;
                if (rd == null && ancestors[i] is VisualElement ve && ve.HasResources) rd = ve.Resources;
                if (rd == null && ancestors[i] is Application app) rd = app.Resources;
                if (rd != null && rd.TryGetValue(key, out value)) return true;
            }
            Application current = Application.Current;
            if (current != null && current.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        Style CreateStyle(XElement el)
        {
            Type target = null;
            XAttribute targetAttr = el.Attribute("TargetType");
            if (targetAttr != null) target = (Type)Convert(ParseValue(targetAttr.Value, el), typeof(Type), targetAttr);
            if (target == null) throw new XamlParseException("Style needs a TargetType", el);
            var style = new Style(target);
            foreach (XAttribute attr in el.Attributes())
                if (attr != targetAttr) SetAttribute(style, el, attr);
            foreach (XElement child in el.Elements()) style.Setters.Add(CreateSetter(child, target));
            return style;
        }

        // Setter.Property is resolved against the style's TargetType (or "Owner.Name" for attached properties); the
        // value is converted to the property's type now.
        Setter CreateSetter(XElement el, Type targetType)
        {
            if (el.Name.NamespaceName != XfNs || el.Name.LocalName != "Setter")
                throw new XamlParseException("A Style holds Setters, not <" + el.Name.LocalName + ">", el);
            string propName = RequiredAttr(el, "Property");
            BindableProperty bp;
            int dot = propName.LastIndexOf('.');
            if (dot > 0)
            {
                Type owner = ResolveTypeName(propName.Substring(0, dot), el);
                bp = FindBindableProperty(owner, propName.Substring(dot + 1));
            }
            else bp = FindBindableProperty(targetType, propName);
            if (bp == null) throw new XamlParseException("No bindable property " + propName + " on " + targetType.FullName, el);

            object value = ParseValue(RequiredAttr(el, "Value"), el);

            Type vt = bp.ReturnType;
            if (vt == typeof(object) && dot < 0) vt = FindProperty(targetType, propName)?.PropertyType ?? vt;
            return new Setter { Property = bp, Value = value is Binding ? value : Convert(value, vt, el) };
        }

        DataTemplate CreateDataTemplate(XElement el)
        {
            var body = el.Elements().Where(c => !IsPropertyElement(c)).ToList();
            if (body.Count != 1) throw new XamlParseException("A DataTemplate holds a single element", el);
            XElement bodyEl = body[0];
            var captured = new List<object>(ancestors);
            object owner = root;
            // Built when the template is instantiated, with its own name scope; resources resolve then.
            return new DataTemplate(() =>
            {
                var scope = new NameScope();
                object content = new XamlLoader(owner, scope, new List<object>(captured)).CreateObject(bodyEl);
                if (content is BindableObject bo) NameScope.SetNameScope(bo, scope);
                return content;
            });
        }

        static bool IsOnPlatform(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(OnPlatform<>);

        // <OnPlatform iOS="13" Android="13"/> when OnPlatform<T> has no such property.
        void AddPlatformValue(object onPlatform, string platform, object value)
        {
            var platforms = (IList<On>)onPlatform.GetType().GetProperty("Platforms").GetValue(onPlatform);
            platforms.Add(new On { Platform = new List<string> { platform }, Value = value });
        }

        // The loader converts each On.Value (text or object) to T.
        void ConvertOnValues(object onPlatform, Type t, XElement el)
        {
            var platforms = (IList<On>)onPlatform.GetType().GetProperty("Platforms").GetValue(onPlatform);
            foreach (On on in platforms)
                if (on.Value != null && !(on.Value is Binding)) on.Value = Convert(on.Value, t, el);
        }

        static string Describe(object value) => value == null ? "null" : value.GetType().FullName;
    }
}
