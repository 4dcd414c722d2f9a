// Stand-in for the phone: what the screen draws — the page on top written as text, with its tappable and numbered controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.DataVisualization.Gauges;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace SymeVex.Platform
{
    // A snapshot of the page on top: its text lines and the controls the commands refer to, numbered per kind
    // in the order they are shown.
    public sealed class PageText
    {
        public sealed class Target
        {
            public string[] Names;
            public Action Act;
            public VisualElement Element;
        }

        private readonly List<(int Level, string Text)> lines = new List<(int, string)>();

        public Page Page { get; private set; }
        public TabbedPage Tabs { get; private set; }
        public string Title { get; private set; }
        public List<(ToolbarItem Item, string Label)> Toolbar { get; } = new List<(ToolbarItem, string)>();
        public List<Entry> Entries { get; } = new List<Entry>();
        public List<View> Pickers { get; } = new List<View>();          // Picker or RadComboBox
        public List<View> Switches { get; } = new List<View>();         // Switch or RadCheckBox
        public List<RadNumericInput> Inputs { get; } = new List<RadNumericInput>();
        public List<(RadDataGrid Grid, object Item)> Rows { get; } = new List<(RadDataGrid, object)>();
        public List<RadExpander> Expanders { get; } = new List<RadExpander>();
        public List<Target> Taps { get; } = new List<Target>();
        public List<Picker> OpenPickers { get; } = new List<Picker>();

        public static PageText Of(Page page)
        {
            var text = new PageText { Page = page };
            if (page != null) text.Build();
            return text;
        }

        public string Render()
        {
            var sb = new StringBuilder();
            if (Page == null)
            {
                sb.AppendLine("=== (no page) ===");
                return sb.ToString();
            }
            sb.AppendLine("=== " + (string.IsNullOrEmpty(Title) ? "(untitled)" : Title) + " ===");
            if (Tabs != null)
                sb.AppendLine("tabs: " + string.Join(" ", Tabs.Children.Select(t => t == Tabs.CurrentPage ? "[" + t.Title + "]" : t.Title)));
            if (Toolbar.Count > 0)
                sb.AppendLine("toolbar: " + string.Join(" ", Toolbar.Select(t => "[" + t.Label + Badge(t.Item) + "]")));
            int shift = lines.Count == 0 ? 0 : lines.Min(l => l.Level);
            foreach (var (level, line) in lines)
                sb.Append(' ', 2 * Math.Min(6, level - shift)).AppendLine(line);
            return sb.ToString();
        }

        private static string Badge(ToolbarItem item)
        {
            string badge = ToolbarItemBadgeService.GetBadge(item);
            return string.IsNullOrEmpty(badge) ? "" : " (" + badge + ")";
        }

        private void Build()
        {
            Title = TitleOf(Page);
            Tabs = FindTabs(Page);
            // Toolbar items sit on the navigation bar: none for a page whose bar is hidden.
            for (Element e = Page; e != null; e = e.Parent)
                if (e is Page p && NavigationPage.GetHasNavigationBar(p))
                    foreach (ToolbarItem item in p.ToolbarItems)
                        Toolbar.Add((item, ToolbarLabel(item)));
            foreach (var (item, label) in Toolbar)
            {
                var names = new List<string> { label, item.Text, item.StyleId };
                names.AddRange(HandlerNames(item, "Clicked"));
                ToolbarItem captured = item;
                Taps.Add(new Target { Names = names.Where(n => !string.IsNullOrEmpty(n)).ToArray(), Act = () => captured.Activate() });
            }
            var root = new Node();
            // The navigation bar's own view: shown when it holds more than the title (e.g. a "Go Back" button).
            View titleView = NavigationPage.GetTitleView(Page);
            if (titleView != null && (titleView.IsVisible && !(titleView is Label) || !string.IsNullOrEmpty(Page.Title)))
                Walk(titleView, root);
            foreach (Element child in Page.LogicalChildren)
                if (child != titleView) Walk(child, root);
            Flatten(root, 0);
        }

        // The tree of shown lines; a line's children, and the content of a card (Frame, RadBorder), are indented.
        private sealed class Node
        {
            public string Text;
            public bool Card;
            public List<Node> Children = new List<Node>();
        }

        private void Flatten(Node node, int level)
        {
            if (node.Text != null) lines.Add((level, node.Text));
            int childLevel = node.Text != null || node.Card ? level + 1 : level;
            foreach (Node child in node.Children) Flatten(child, childLevel);
        }

        private Node Add(Node parent, string text)
        {
            var node = new Node { Text = text };
            parent.Children.Add(node);
            return node;
        }

        private void Walk(Element element, Node parent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                FindOpenPickers(element, parent);
                return;
            }
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrWhiteSpace(label.Text))
                    {
                        Add(parent, OneLine(label.Text));
                        AddTapTarget(label, OneLine(label.Text));
                    }
                    return;
                case Button button:
                    {
                        var names = new[] { OneLine(button.Text), button.StyleId }.Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
                        if (names.Length == 0 && GlyphName(button.ImageSource) != null) names = new[] { GlyphName(button.ImageSource) };
                        Add(parent, "[" + (names.FirstOrDefault() ?? "button") + "]" + (button.IsEnabled ? "" : " (disabled)"));
                        Taps.Add(new Target
                        {
                            Names = names,
                            Act = () => button.SendClicked(),
                            Element = button
                        });
                        return;
                    }
                case Entry entry:
                    Entries.Add(entry);
                    Add(parent, "entry #" + Entries.Count + Named(entry) + ": " + entry.Text);
                    return;
                case Picker picker:
                    AddPicker(picker, parent);
                    return;
                case Switch toggle:
                    Switches.Add(toggle);
                    Add(parent, "switch #" + Switches.Count + Named(toggle) + ": " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case RadCheckBox check:
                    Switches.Add(check);
                    Add(parent, "check #" + Switches.Count + Named(check) + ": " + (check.IsChecked == true ? "on" : check.IsChecked == null ? "-" : "off"));
                    return;
                case RadNumericInput input:
                    Inputs.Add(input);
                    Add(parent, "input #" + Inputs.Count + Named(input) + ": " + Fmt(input.Value));
                    return;
                case RadComboBox combo:
                    {
                        Pickers.Add(combo);
                        var items = (combo.ItemsSource ?? new object[0]).Cast<object>().Select(combo.DisplayText);
                        var selected = (combo.SelectedItems ?? Enumerable.Empty<object>()).Select(combo.DisplayText);
                        Node node = Add(parent, "combo #" + Pickers.Count + Named(combo) + " \"" + combo.Placeholder + "\": " + string.Join(" | ", items)
                            + "; selected: " + string.Join(", ", selected));
                        if (combo.Header != null) Walk(combo.Header, node);   // the drop-down's header (e.g. "Select All")
                        return;
                    }
                case ActivityIndicator spinner:
                    if (spinner.IsRunning) Add(parent, "(busy)");
                    return;
                case RadExpander expander:
                    {
                        Expanders.Add(expander);
                        string header = HeaderOf(expander);
                        Node node = Add(parent, (expander.IsExpanded ? "- " : "+ ") + header);
                        Taps.Add(new Target { Names = new[] { header, expander.StyleId }, Act = () => expander.Toggle(), Element = expander });
                        if (expander.IsExpanded && expander.Content != null) Walk(expander.Content, node);
                        return;
                    }
                case RadDataGrid grid:
                    {
                        var columns = grid.Columns.ToList();
                        Node node = Add(parent, "grid: " + string.Join(" | ", columns.Select(c => c.HeaderText ?? c.PropertyName)));
                        foreach (object row in grid.Rows())
                        {
                            Rows.Add((grid, row));
                            bool bold = columns.Any(c => grid.CellContentStyle(row, c) is DataGridTextCellStyle style && style.FontAttributes == FontAttributes.Bold);
                            Add(node, "row #" + Rows.Count + (grid.SelectedItems.Contains(row) ? "*" : "") + (bold ? " (bold)" : "") + ": "
                                + string.Join(" | ", columns.Select(c => OneLine(grid.CellText(row, c)))));
                        }
                        return;
                    }
                case RadCartesianChart chart:
                    {
                        Node node = Add(parent, "chart:");
                        foreach (CartesianSeries series in chart.Series)
                            Add(node, (series.DisplayName ?? series.GetType().Name) + ": " + Points(series.Points().ToList()));
                        return;
                    }
                case RadLegend legend:
                    Add(parent, "legend: " + string.Join(", ", legend.ItemTitles()));
                    return;
                case RadGaugeBase gauge:
                    Add(parent, GaugeText(gauge));
                    return;
                // Images add no line of text, where the phone draws them.
                case Image _:
                    return;
            }
            if (element is View view && OwnTap(view) != null && !string.IsNullOrEmpty(view.StyleId))
                AddTapTarget(view, view.StyleId);
            Node group = Add(parent, null);
            group.Card = element is Frame || element is RadBorder;
            foreach (Element child in element.LogicalChildren)
                Walk(child, group);
        }

        private void AddPicker(Picker picker, Node parent)
        {
            Pickers.Add(picker);
            if (picker.IsFocused) OpenPickers.Add(picker);
            // A closed picker with a long list shows its first items and its selection; an open one shows them all.
            const int Shown = 10;
            // A picker's items are listed here even while it is closed. On the phone, a closed
            // picker shows only its selected item or its title.
            var items = picker.Items.Select((item, i) => i == picker.SelectedIndex ? "*" + item + "*" : item).ToList();
            string list = picker.IsFocused || items.Count <= Shown + 2 ? string.Join(" | ", items)
                : string.Join(" | ", items.Take(Shown)) + " | ... (" + items.Count + " items)"
                  + (picker.SelectedIndex >= Shown ? "; selected: " + picker.Items[picker.SelectedIndex] : "");
            Add(parent, "picker #" + Pickers.Count + Named(picker) + " \"" + picker.Title + "\"" + (picker.IsFocused ? " (open)" : "") + ": " + list);
        }

        // An open picker (a dialog on the phone) shows even when the picker itself is hidden.
        private void FindOpenPickers(Element element, Node parent)
        {
            if (element is Picker picker)
            {
                if (picker.IsFocused) AddPicker(picker, parent);
                return;
            }
            foreach (Element child in element.LogicalChildren) FindOpenPickers(child, parent);
        }

        private void AddTapTarget(View view, string text)
        {
            View owner = view is Button ? null : FindTapOwner(view);
            if (owner == null) return;
            TapGestureRecognizer recognizer = OwnTap(owner);
            Taps.Add(new Target { Names = new[] { text, owner.StyleId }, Act = () => recognizer.SendTapped(owner), Element = owner });
        }

        private static View FindTapOwner(Element element)
        {
            for (Element e = element; e != null && !(e is Page); e = e.Parent)
                if (e is View v && OwnTap(v) != null) return v;
            return null;
        }

        private static TapGestureRecognizer OwnTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        private static string HeaderOf(RadExpander expander)
        {
            if (!string.IsNullOrEmpty(expander.HeaderText)) return OneLine(expander.HeaderText);
            var texts = new List<string>();
            Collect(expander.Header, texts);
            return texts.Count > 0 ? string.Join(" ", texts) : expander.StyleId ?? "expander";
        }

        private static void Collect(Element element, List<string> texts)
        {
            if (element == null) return;
            if (element is VisualElement v && !v.IsVisible) return;
            if (element is Label l && !string.IsNullOrWhiteSpace(l.Text)) texts.Add(OneLine(l.Text));
            foreach (Element child in element.LogicalChildren) Collect(child, texts);
        }

        private static string GaugeText(RadGaugeBase gauge)
        {
            var sb = new StringBuilder("gauge");
            if (gauge.Axis != null) sb.Append(' ').Append(Fmt(gauge.Axis.Minimum)).Append("..").Append(Fmt(gauge.Axis.Maximum));
            var values = gauge.Indicators.Select(i => i is GaugeTextIndicator t ? "\"" + t.Text + "\"" : Fmt(((GaugeSingleValueIndicatorBase)i).Value)).ToList();
            if (values.Count > 0) sb.Append(": ").Append(string.Join(" ", values));
            var ranges = gauge.Ranges?.Ranges;
            if (ranges != null && ranges.Count > 0)
                sb.Append("; ranges ").Append(string.Join(" ", ranges.Select(r => Fmt(r.From) + "-" + Fmt(r.To))));
            return sb.ToString();
        }

        private static string Points(List<(object Category, object Value)> points)
        {
            string Point((object Category, object Value) p) => (p.Category is DateTime d ? d.ToString("MM-dd HH:mm", CultureInfo.InvariantCulture) : Fmt(p.Category)) + "=" + Fmt(p.Value);
            // A chart with more than six points is written as its first three and last two points.
            // For example, ten points give p1, p2, p3, ..., p9, p10 (10 points), whereas the phone
            // draws every point.
            if (points.Count <= 6) return string.Join(", ", points.Select(Point)) + (points.Count == 0 ? "(no points)" : "");
            return string.Join(", ", points.Take(3).Select(Point)) + ", ..., " + string.Join(", ", points.Skip(points.Count - 2).Select(Point))
                + " (" + points.Count + " points)";
        }

        private static string Named(Element element) => string.IsNullOrEmpty(element.StyleId) ? "" : " " + element.StyleId;

        // The numbers shown (gauge and input values, chart values) are doubles.
        private static string Fmt(object value) => value is double x ? x.ToString("0.##", CultureInfo.InvariantCulture) : value?.ToString() ?? "";

        // One line, with icon-font glyphs (private-use characters) written as their names.
        public static string OneLine(string text)
        {
            text = string.Join(" ", (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));
            if (!text.Any(c => c >= '\ue000' && c <= '\uf8ff')) return text;
            return string.Concat(text.Select(c => c >= '\ue000' && c <= '\uf8ff' ? GlyphName(c.ToString()) : c.ToString()));
        }

        private static string TitleOf(Page page)
        {
            if (!string.IsNullOrEmpty(page.Title)) return page.Title;
            var texts = new List<string>();
            Collect(NavigationPage.GetTitleView(page), texts);
            if (texts.Count > 0) return string.Join(" ", texts);
            for (Element e = page.Parent; e != null; e = e.Parent)
                if (e is Page p && !(e is TabbedPage) && !string.IsNullOrEmpty(p.Title)) return p.Title;
            return null;
        }

        private static TabbedPage FindTabs(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
                if (e is TabbedPage tabs) return tabs;
            if (Application.Current?.MainPage is TabbedPage main && main.Navigation.ModalStack.Count == 0) return main;
            return null;
        }

        private static string ToolbarLabel(ToolbarItem item)
        {
            if (!string.IsNullOrEmpty(item.Text)) return item.Text;
            return GlyphName(item.IconImageSource) ?? item.StyleId ?? HandlerNames(item, "Clicked").FirstOrDefault() ?? "item";
        }

        // The Font Awesome names of the glyphs the app uses (the screen shows icons by name).
        private static readonly Dictionary<string, string> Glyphs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["\uf381"] = "cloud-download", ["\uf0f3"] = "bell", ["\uf2f5"] = "sign-out", ["\uf124"] = "location-arrow",
            ["\uf200"] = "chart-pie", ["\uf06a"] = "exclamation-circle", ["\uf01e"] = "redo", ["\uf883"] = "sort",
            ["\uf57d"] = "globe", ["\uf054"] = "chevron-right", ["\uf2bd"] = "user-circle", ["\uf4fe"] = "user-cog", ["\uf044"] = "edit",
        };

        public static string GlyphName(ImageSource source)
        {
            if (!(source is FontImageSource font) || string.IsNullOrEmpty(font.Glyph)) return null;
            return GlyphName(font.Glyph);
        }

        private static string GlyphName(string glyph)
            => Glyphs.TryGetValue(glyph, out string name) ? name : "icon-" + string.Join("", glyph.Select(c => ((int)c).ToString("x")));

        // The names of the methods subscribed to a field-like event (e.g. a toolbar item's Clicked → "NotificationClick").
        public static IEnumerable<string> HandlerNames(object target, string eventName)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                    return (field.GetValue(target) as Delegate)?.GetInvocationList().Select(d => d.Method.Name).ToList() ?? new List<string>();
            }
            return new string[0];
        }
    }
}
