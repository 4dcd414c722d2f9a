// Stand-in for Telerik UI for Xamarin: internal helpers shared by the stand-in types (not part of the Telerik API).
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

        // A BindableProperty holding a part (axis, ranges...) that becomes a logical child of its owner.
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
    }

    // A list whose items become logical children (Parent = owner) of the element holding it.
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

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            Prop.Adopt(owner, old, item);
        }

        protected override void RemoveItem(int index)
        {
            T old = this[index];
            base.RemoveItem(index);
            Prop.Adopt(owner, old, null);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                Prop.Adopt(owner, item, null);
            base.ClearItems();
        }
    }
}
