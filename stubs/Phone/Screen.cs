// Stand-in for the phone's screen: what a renderer would draw, as text. The menu page (when the
// main page is a master-detail page) and then the shown page, every visible element in tree order;
// the elements a command can act on are numbered [n].
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using EvnoTor.Routes.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace EvnoTor.Routes.Stubs.Phone
{
    public sealed partial class Phone
    {
        /// <summary>The screen as text.</summary>
        public string Screen() => Draw().Text.ToString().TrimEnd();

        /// <summary>The numbered elements, [1] first.</summary>
        public IReadOnlyList<Element> Targets() => Draw().Targets;

        ScreenWriter Draw()
        {
            var writer = new ScreenWriter();
            if (MenuPage != null)
                writer.Page(MenuPage, "menu");
            if (CurrentPage != null)
                writer.Page(CurrentPage, "page");
            return writer;
        }

        internal static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace("\n", "\\n");

        internal static string Hex(Color color) => color.ToHex();

        static string Kind(Element e) => e switch
        {
            Entry _ => "entry",
            Editor _ => "editor",
            InputView _ => "input",
            Button _ => "button",
            Switch _ => "switch",
            Picker _ => "picker",
            ListView _ => "list",
            _ => "tappable",
        };

        sealed class ScreenWriter
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<Element> Targets = new List<Element>();
            readonly Dictionary<Element, string> _names = new Dictionary<Element, string>();

            public void Page(Page page, string what)
            {
                foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(page) is Element e)
                        _names.TryAdd(e, field.Name);
                Text.AppendLine($"== {what} {page.GetType().Name}: {OneLine(page.Title)}{(page.IsBusy ? " (busy)" : "")} ==");
                Walk(page);
            }

            string Name(Element e) => _names.TryGetValue(e, out var name) ? " " + name : "";

            void Line(string text) => Text.AppendLine(text);

            void Target(Element e, string text, string indent = "")
            {
                Targets.Add(e);
                var disabled = e is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
                Line($"{indent}[{Targets.Count}] {Kind(e)}{Name(e)}{(text.Length > 0 ? ": " + text : "")}{disabled}");
            }

            void Walk(Element e)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                    return;
                switch (e)
                {
                    case Label label:
                        Line($"label{Name(e)}: {OneLine(LabelText(label))}");
                        return;
                    case InputView input:
                        var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
                        Target(e, $"\"{OneLine(input.Text)}\"" + (string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})"));
                        return;
                    case Button button:
                        Target(e, OneLine(button.Text));
                        return;
                    case Switch sw:
                        Target(e, sw.IsToggled ? "on" : "off");
                        return;
                    case Picker picker:
                        var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                        Target(e, $"{picker.SelectedIndex} \"{OneLine(selected)}\"" + (string.IsNullOrEmpty(picker.Title) ? "" : $" ({picker.Title})") +
                            " options: " + string.Join(" | ", picker.Items.Select((item, i) => $"{i} {OneLine(item)}")));
                        return;
                    case ListView list:
                        var rows = list.TemplatedItems;
                        Target(e, $"{rows.Count} rows" + (list.SelectedItem != null ? $", selected {list.ItemsSource?.Cast<object>().ToList().IndexOf(list.SelectedItem)}" : ""));
                        for (var i = 0; i < rows.Count; i++)
                        {
                            var switches = new List<Switch>();
                            Line($"    {i}: {Row(rows[i], switches)}");
                            foreach (var sw in switches)
                                Target(sw, sw.IsToggled ? "on" : "off", "        ");
                        }
                        return;
                    case BoxView box:
                        Line($"box{Name(e)}: {Hex(box.Color != Color.Default ? box.Color : box.BackgroundColor)}");
                        return;
                    case Map map:
                        var region = map.VisibleRegion;
                        Line($"map{Name(e)}: region " + (region == null ? "none" : $"{region.Center} radius {region.Radius.Meters:0} m"));
                        foreach (var pin in map.Pins)
                            Line($"    pin {OneLine(pin.Label)} @ {pin.Position}");
                        if (map is RouteMap route)
                            Line($"    route: {string.Join(" -> ", route.RouteCoordinates)}");
                        return;
                    case DocumentWebView document:
                        Line($"document{Name(e)}: {document.Url} ({document.Filename})");
                        return;
                    case ActivityIndicator spinner:
                        if (spinner.IsRunning)
                            Line($"spinner{Name(e)}: running");
                        return;
                }
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    Target(e, "");
                foreach (var child in e.LogicalChildren.ToList())
                    Walk(child);
            }

            static string LabelText(Label label) => label.FormattedText?.ToString() ?? label.Text ?? "";

            /// <summary>A list row: its labels' texts and the background colours set in its template; its switches are gathered to be numbered.</summary>
            static string Row(Cell cell, List<Switch> switches)
            {
                var texts = new List<string>();
                var colours = new List<string>();
                void Gather(Element e)
                {
                    if (e is VisualElement v)
                    {
                        if (!v.IsVisible) return;
                        if (v.BackgroundColor != Color.Default) colours.Add(Hex(v.BackgroundColor));
                    }
                    if (e is BoxView box && box.Color != Color.Default) colours.Add(Hex(box.Color));
                    if (e is Label label) texts.Add(OneLine(LabelText(label)));
                    if (e is Button button) texts.Add($"<{OneLine(button.Text)}>");
                    if (e is Switch sw) switches.Add(sw);
                    foreach (var child in e.LogicalChildren.ToList())
                        Gather(child);
                }
                switch (cell)
                {
                    case TextCell text:
                        texts.Add(OneLine(text.Text));
                        if (!string.IsNullOrEmpty(text.Detail)) texts.Add(OneLine(text.Detail));
                        break;
                    case ViewCell viewCell when viewCell.View != null:
                        Gather(viewCell.View);
                        break;
                }
                return string.Join(" | ", texts) + (colours.Count > 0 ? $"  (bg {string.Join(" ", colours.Distinct())})" : "");
            }
        }
    }
}
