// Stand-in for Xamarin.Forms: TapGestureRecognizer and ToolbarItem.
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Tap and toolbar items act only when the text screen calls their hooks.
    /// </summary>
    public interface IGestureRecognizer { }

    public sealed class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public event EventHandler Tapped;

        // Text-screen hook: a tap on the view owning this recognizer (the sender of Tapped).
        public void SendTapped(View sender)
        {
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(null)) cmd.Execute(null);
            // Runs the command with null and raises with EventArgs.Empty, where Xamarin.Forms
            // passes CommandParameter and TappedEventArgs.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public class ToolbarItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ToolbarItem), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(ToolbarItem), null);
        public static readonly BindableProperty OrderProperty = BindableProperty.Create(nameof(Order), typeof(ToolbarItemOrder), typeof(ToolbarItem), ToolbarItemOrder.Default);
        public static readonly BindableProperty PriorityProperty = BindableProperty.Create(nameof(Priority), typeof(int), typeof(ToolbarItem), 0);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ToolbarItemOrder Order { get => (ToolbarItemOrder)GetValue(OrderProperty); set => SetValue(OrderProperty, value); }
        public int Priority { get => (int)GetValue(PriorityProperty); set => SetValue(PriorityProperty, value); }

        /// <summary>
        /// No Command exists, unlike Xamarin.Forms.
        /// </summary>
        public event EventHandler Clicked;

        // Text-screen hook: the item was chosen.
        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }
}
