// Stand-in for Telerik UI for Xamarin: internal helpers shared by the stand-in types (not part of the Telerik API).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Telerik.XamarinForms
{
    // Shorthand for BindableProperty.Create with a typed default.
    internal static class Prop
    {
        public static BindableProperty Of<TOwner, TValue>(string name, TValue defaultValue = default,
            BindingMode mode = BindingMode.OneWay, BindingPropertyChangedDelegate changed = null)
        {
            return BindableProperty.Create(name, typeof(TValue), typeof(TOwner), defaultValue, mode, changed);
        }

        // A BindableProperty holding a part (axis, ranges, content...) that becomes a logical child of its owner.
        public static BindableProperty Part<TOwner, TValue>(string name) where TValue : Element
        {
            return BindableProperty.Create(name, typeof(TValue), typeof(TOwner), null, BindingMode.OneWay,
                (bindable, oldValue, newValue) => Adopt((Element)bindable, (Element)oldValue, (Element)newValue));
        }

        public static void Adopt(Element owner, Element oldChild, Element newChild)
        {
            if (oldChild != null && oldChild.Parent == owner)
                oldChild.Parent = null;
            if (newChild != null)
                newChild.Parent = owner;
        }

        // An element's logical children: the given parts that are set, and the items of the given lists, in order.
        public static IEnumerable<Element> Children(params object[] parts)
        {
            var children = new List<Element>();
            foreach (object part in parts)
            {
                if (part is Element element) children.Add(element);
                else if (part is IEnumerable<Element> list) children.AddRange(list);
            }
            return children;
        }
    }

    // A list whose items become logical children (Parent = owner) of the element holding it (the app only adds to it).
    internal sealed class ChildList<T> : Collection<T> where T : Element
    {
        private readonly Element owner;

        public ChildList(Element owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Prop.Adopt(owner, null, item);
        }
    }
}
