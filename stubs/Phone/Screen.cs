// Stand-in for the phone's screen and finger: shows the app's shown page as text and acts on its
// elements as a user would (tap, type, toggle, pick, press/release, touch, slide, back). Alerts and
// action sheets come from Xamarin.Forms' own signals and are answered by tapping their buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Button = Xamarin.Forms.Button;
using ListView = Xamarin.Forms.ListView;
using View = Xamarin.Forms.View;

namespace Stubs.Phone
{
    public sealed class Screen
    {
        /// <summary>Alerts and action sheets, oldest first; the last is on top.</summary>
        readonly List<object> dialogs = new List<object>();

        /// <summary>
        /// The apps that screens have ended. Their dialogs close at once for the rest of the run, even
        /// once the screen that ended them is gone: MessagingCenter holds its subscribers weakly, so
        /// this class subscribes for them with the table, which it holds.
        /// </summary>
        static readonly ConditionalWeakTable<Application, object> Ended = new ConditionalWeakTable<Application, object>();

        static Screen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Ended, Page.AlertSignalName, (page, args) => CloseIfEnded(page, args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Ended, Page.ActionSheetSignalName, (page, args) => CloseIfEnded(page, args));
        }

        /// <summary>Subscribe before the app starts, so no alert is missed.</summary>
        public Screen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Show(page, args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Show(page, args));
        }

        /// <summary>As Android's popup manager, shows only the dialogs of pages in the running app (not of one ended).</summary>
        void Show(Page page, object dialog)
        {
            if (Root(page) == Application.Current && !Ended.TryGetValue(Application.Current, out _))
            {
                dialogs.Add(dialog);
            }
        }

        static void CloseIfEnded(Page page, object dialog)
        {
            if (Root(page) is Application app && Ended.TryGetValue(app, out _))
            {
                Close(dialog, null);
            }
        }

        static Element Root(Element element)
        {
            while (element.Parent != null)
            {
                element = element.Parent;
            }

            return element;
        }

        /// <summary>True once back has closed the app.</summary>
        public bool Closed { get; private set; }

        /// <summary>Waits (off the main thread) until the app has settled; an open alert counts as settled.</summary>
        public bool WaitIdle(TimeSpan? timeout = null)
        {
            return MainThread.WaitIdle(TimeSpan.FromMilliseconds(300), timeout ?? TimeSpan.FromSeconds(5), () => dialogs.Count > 0);
        }

        /// <summary>The shown page (and an open alert) as text, one element a line.</summary>
        public string Render() => MainThread.Invoke(() => string.Join(Environment.NewLine, Collect().Where(n => n.Line != null).Select(n => n.Line)));

        /// <summary>Runs one command line; returns false for quit.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            string verb = line.Split(' ')[0];
            string rest = line.Substring(verb.Length).Trim();
            switch (verb)
            {
                case "tap":
                    Match nth = Regex.Match(rest, @"^(\d+)(st|nd|rd|th) (.+)$");
                    if (nth.Success)
                    {
                        Tap(nth.Groups[3].Value, int.Parse(nth.Groups[1].Value));
                    }
                    else
                    {
                        Tap(rest);
                    }

                    break;
                case "type":
                    Type(rest);
                    break;
                case "toggle":
                    Toggle(rest);
                    break;
                case "pick":
                    Pick(rest);
                    break;
                case "press":
                    Touch(rest, MotionEventActions.Down);
                    break;
                case "release":
                    Touch(rest, MotionEventActions.Up);
                    break;
                case "touch":
                    Match at = Regex.Match(rest, @"^(.+) ([\d.]+),([\d.]+)$");
                    TouchAt(at.Groups[1].Value, double.Parse(at.Groups[2].Value, CultureInfo.InvariantCulture), double.Parse(at.Groups[3].Value, CultureInfo.InvariantCulture));
                    break;
                case "slide":
                    int cut = rest.LastIndexOf(' ');
                    Slide(cut > 0 ? rest.Substring(0, cut) : "", double.Parse(rest.Substring(cut + 1), CultureInfo.InvariantCulture));
                    break;
                case "pull":
                    Pull(rest);
                    break;
                case "back":
                    Back();
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                    break;
                case "show":
                    break;
                case "quit":
                    return false;
                default:
                    throw new ArgumentException("unknown command: " + verb + " (tap, type, toggle, pick, press, release, touch, slide, pull, back, show, wait, quit)");
            }

            return true;
        }

        /// <summary>Taps the <paramref name="nth"/> visible element whose text matches (exact first, then contained).</summary>
        public void Tap(string text, int nth = 1)
        {
            MainThread.Invoke(() =>
            {
                List<Node> nodes = Collect().Where(n => n.Tap != null).ToList();
                Node node = Find(nodes, text, nth, n => new[] { n.Text }) ?? throw new InvalidOperationException("nothing to tap called '" + text + "'");
                node.Tap();
            });
        }

        /// <summary>"field text": the Entry or Editor whose placeholder or preceding label is the field.</summary>
        public void Type(string fieldAndText)
        {
            MainThread.Invoke(() =>
            {
                (Node node, string text) = Split(fieldAndText, "entry", (n, t) => true);
                var input = (InputView)node.Element;
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                // Text is set in one assignment even when the field is disabled or read-only, so
                // TextChanged fires once and no keyboard limits are met; on a phone each keystroke
                // changes the text, and a disabled or read-only field takes none. An Entry also
                // gets Completed on every type command, where a phone raises it only when the
                // keyboard's return or done key is pressed.
                input.Text = text;
                (input as Entry)?.SendCompleted();
                (input as Editor)?.SendCompleted();
                input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        /// <summary>Flips the Switch (or CheckBox, SwitchCell) next to the text.</summary>
        public void Toggle(string text)
        {
            MainThread.Invoke(() =>
            {
                Node node = Find(Collect().Where(n => n.Kind == "switch"), text, 1, Names)
                    ?? throw new InvalidOperationException("no switch next to '" + text + "'");
                switch (node.Element)
                {
                    case Switch s:
                        s.IsToggled = !s.IsToggled;
                        break;
                    case CheckBox c:
                        c.IsChecked = !c.IsChecked;
                        break;
                    case SwitchCell cell:
                        cell.On = !cell.On;
                        break;
                }
            });
        }

        /// <summary>"picker item": selects an item of a Picker or SegmentedControl, or sets a DatePicker/TimePicker.</summary>
        public void Pick(string pickerAndItem)
        {
            MainThread.Invoke(() =>
            {
                (Node node, string item) = Split(pickerAndItem, "picker", (n, i) => n.Options == null || n.Options.Any(o => Same(o, i)));
                switch (node.Element)
                {
                    case Picker picker:
                        picker.SelectedIndex = picker.Items.ToList().FindIndex(o => Same(o, item));
                        break;
                    case DatePicker date:
                        date.Date = DateTime.Parse(item, CultureInfo.InvariantCulture);
                        break;
                    case TimePicker time:
                        time.Time = TimeSpan.Parse(item, CultureInfo.InvariantCulture);
                        break;
                    default:
                        node.Element.GetType().GetProperty("SelectedSegment").SetValue(node.Element, node.Options.FindIndex(o => Same(o, item)));
                        break;
                }
            });
        }

        /// <summary>Puts a finger down on (or lifts it from) the button with the text.</summary>
        public void Touch(string text, MotionEventActions action)
        {
            MainThread.Invoke(() =>
            {
                Node node = Find(Collect().Where(n => n.Element is Button), text, 1, n => new[] { n.Text })
                    ?? throw new InvalidOperationException("no button called '" + text + "'");
                var button = (Button)node.Element;
                if (Platform.GetRenderer(button) != null && Platform.GetControl(button) is Android.Views.View control)
                {
                    control.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, 0, 0, 0));
                }
                else if (action == MotionEventActions.Down)
                {
                    button.SendPressed();
                }
                else
                {
                    button.SendReleased();
                }
            });
        }

        /// <summary>
        /// Puts a finger down and lifts it at a point of the canvas with the name, in its units: the
        /// nearest view (its own or a container's) with a touch listener gets it, in pixels. Nothing
        /// lays pages out here, so a canvas without a size first gets the screen's width and its
        /// requested height, as a full-width canvas on the phone.
        /// </summary>
        public void TouchAt(string text, double x, double y)
        {
            MainThread.Invoke(() =>
            {
                Node node = Find(Collect().Where(n => n.Kind == "canvas"), text, 1, Names)
                    ?? throw new InvalidOperationException("no canvas called '" + text + "'");
                Android.Util.DisplayMetrics metrics = Android.App.Application.Context.Resources.DisplayMetrics;
                var canvas = (VisualElement)node.Element;
                if (canvas.Width <= 0)
                {
                    canvas.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, canvas.HeightRequest));
                }

                for (VisualElement element = canvas; element != null; element = element.Parent as VisualElement)
                {
                    float px = (float)(x * metrics.Density);
                    float py = (float)(y * metrics.Density);
                    if (Platform.GetControl(element) is Android.Views.View view
                        && view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, px, py, 0)))
                    {
                        view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, px, py, 0));
                        return;
                    }

                    x += element.X;
                    y += element.Y;
                }

                throw new InvalidOperationException("nothing takes a touch on '" + text + "'");
            });
        }

        /// <summary>Drags the slider next to the text to the value and lets go.</summary>
        public void Slide(string text, double value)
        {
            MainThread.Invoke(() =>
            {
                Node node = Find(Collect().Where(n => n.Kind == "slider"), text, 1, Names)
                    ?? throw new InvalidOperationException("no slider next to '" + text + "'");
                // Only a rendered Slider goes through its SeekBar. Otherwise a Slider or Stepper
                // has its Value set at once, so no DragStarted or DragCompleted is raised as a
                // finger on a phone's Slider raises them. A Stepper may also jump by any amount,
                // not by the Increment its buttons step by.
                if (node.Element is Slider slider && Platform.GetRenderer(slider) != null && Platform.GetControl(slider) is SeekBar bar)
                {
                    bar.Drag((int)Math.Round((value - slider.Minimum) / (slider.Maximum - slider.Minimum) * bar.Max));
                }
                else if (node.Element is Slider plain)
                {
                    plain.Value = value;
                }
                else
                {
                    ((Stepper)node.Element).Value = value;
                }
            });
        }

        /// <summary>Pulls down to refresh the RefreshView or ListView (the first, or the one after the text).</summary>
        public void Pull(string text)
        {
            MainThread.Invoke(() =>
            {
                List<Node> nodes = Collect().Where(n => n.Kind == "pull").ToList();
                Node node = (text.Length == 0 ? nodes.FirstOrDefault() : Find(nodes, text, 1, n => new[] { n.Label }))
                    ?? throw new InvalidOperationException("nothing to pull to refresh");
                node.Tap();
            });
        }

        /// <summary>
        /// Ends the shown app, as its process ends: its open alerts and action sheets close as the back
        /// key closes them, and those it opens later close at once, so none of its code is left
        /// awaiting one (an app started next would never settle).
        /// </summary>
        public void End()
        {
            MainThread.Invoke(() =>
            {
                Ended.AddOrUpdate(Application.Current, null);
                while (dialogs.Count > 0)
                {
                    Answer(dialogs[dialogs.Count - 1], null);
                }
            });
        }

        /// <summary>The hardware back key: closes an open alert, else goes to the activity.</summary>
        public void Back()
        {
            MainThread.Invoke(() =>
            {
                if (dialogs.Count > 0)
                {
                    Answer(dialogs[dialogs.Count - 1], null);
                    return;
                }

                Launcher.Activity.OnBackPressed();
                Closed = Launcher.Activity.IsFinishing;
            });
        }

        /// <summary>Finds the node named by the longest leading words of the argument; the rest is the value.</summary>
        (Node, string) Split(string argument, string kind, Func<Node, string, bool> accepts)
        {
            List<Node> nodes = Collect().Where(n => n.Kind == kind).ToList();
            string[] words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int pass = 0; pass < 2; pass++)
            {
                // An entry may be typed empty (the whole argument names it); other kinds need a value.
                for (int k = kind == "entry" ? words.Length : words.Length - 1; k >= 1; k--)
                {
                    string name = string.Join(" ", words.Take(k));
                    string value = string.Join(" ", words.Skip(k));
                    Node node = nodes.FirstOrDefault(n => Names(n).Any(s => pass == 0 ? Same(s, name) : Contains(s, name)) && accepts(n, value));
                    if (node != null)
                    {
                        return (node, value);
                    }
                }
            }

            Node only = nodes.Where(n => accepts(n, argument)).Take(2).Count() == 1 ? nodes.First(n => accepts(n, argument)) : null;
            return only != null && kind == "picker" ? (only, argument) : throw new InvalidOperationException("no " + kind + " for '" + argument + "'");
        }

        static IEnumerable<string> Names(Node node) => new[] { node.Text, node.Label, node.Element.AutomationId };

        static Node Find(IEnumerable<Node> nodes, string text, int nth, Func<Node, IEnumerable<string>> names)
        {
            List<Node> list = nodes.ToList();
            List<Node> exact = list.Where(n => names(n).Any(s => Same(s, text))).ToList();
            List<Node> found = exact.Count > 0 ? exact : list.Where(n => names(n).Any(s => Contains(s, text))).ToList();
            return found.Count >= nth ? found[nth - 1] : null;
        }

        static bool Same(string a, string b) => a != null && string.Equals(Clean(a), Clean(b), StringComparison.OrdinalIgnoreCase);

        static bool Contains(string a, string b) => a != null && Clean(a).Contains(Clean(b), StringComparison.OrdinalIgnoreCase);

        static string Clean(string text) => Regex.Replace(text ?? "", @"\s+", " ").Trim();

        void Answer(object dialog, string button)
        {
            dialogs.Remove(dialog);
            Close(dialog, button);
        }

        static void Close(object dialog, string button)
        {
            if (dialog is AlertArguments alert)
            {
                alert.SetResult(button != null && button == alert.Accept);
            }
            else
            {
                var sheet = (ActionSheetArguments)dialog;
                sheet.SetResult(button ?? sheet.Cancel);
            }
        }

        /// <summary>What is on the screen: the open alert, or the shown page's elements in tree order.</summary>
        List<Node> Collect()
        {
            var nodes = new List<Node>();
            if (dialogs.Count > 0)
            {
                object dialog = dialogs[dialogs.Count - 1];
                var alert = dialog as AlertArguments;
                var sheet = dialog as ActionSheetArguments;
                nodes.Add(new Node { Line = "-- " + (alert != null ? "alert" : "action sheet") + ": " + (alert?.Title ?? sheet.Title) + " --" });
                if (!string.IsNullOrEmpty(alert?.Message))
                {
                    nodes.Add(new Node { Line = alert.Message });
                }

                IEnumerable<string> buttons = alert != null
                    ? new[] { alert.Accept, alert.Cancel }
                    : new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Cancel });
                foreach (string button in buttons.Where(b => b != null))
                {
                    nodes.Add(new Node { Kind = "button", Text = button, Line = "[" + button + "]", Tap = () => Answer(dialog, button) });
                }

                return nodes;
            }

            IReadOnlyList<Page> pages = Platform.ShownPages;
            if (pages.Count == 0)
            {
                return nodes;
            }

            Page leaf = pages[pages.Count - 1];
            // The navigation bar shows the title of the page the NavigationPage holds (a TabbedPage's own title, say).
            string title = new[] { pages.LastOrDefault(p => p.Parent is NavigationPage), leaf }.Concat(pages.Reverse())
                .Select(p => p?.Title).FirstOrDefault(t => !string.IsNullOrEmpty(t));
            nodes.Add(new Node { Line = "== " + title + " ==" + (pages.Any(p => p.IsBusy) ? " (busy)" : "") });
            var walker = new Walker(nodes);
            foreach (Page page in pages)
            {
                if (page is TabbedPage tabs)
                {
                    nodes.Add(new Node { Line = "tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title + "*" : c.Title)) });
                    nodes.AddRange(tabs.Children.Select(c => new Node { Kind = "tab", Text = c.Title, Tap = () => tabs.CurrentPage = c }));
                }
                else if (page is FlyoutPage flyout && !flyout.IsPresented)
                {
                    nodes.Add(new Node { Kind = "button", Text = "menu", Line = "[tap: menu]", Tap = () => flyout.IsPresented = true });
                }

                foreach (ToolbarItem item in page.ToolbarItems)
                {
                    string text = item.Text ?? Walker.IconName(item.IconImageSource);
                    nodes.Add(new Node { Kind = "button", Text = text, Line = "[toolbar: " + text + "]", Tap = () => ((IMenuItemController)item).Activate() });
                }
            }

            foreach (Page page in pages)
            {
                bool flyoutHidden = page.Parent is FlyoutPage owner && owner.Flyout == page && !owner.IsPresented;
                if (page == leaf || (!(page is IPageContainer<Page>) && !(page is FlyoutPage) && !flyoutHidden))
                {
                    foreach (Element child in ((IElementController)page).LogicalChildren.Where(c => !(c is Page)))
                    {
                        walker.Walk(child, false);
                    }
                }
            }

            return nodes;
        }

        /// <summary>One thing on the screen: its printed line, the text it is found by, and what a tap does.</summary>
        sealed class Node
        {
            public string Kind;
            public string Text;
            public string Label;
            public string Line;
            public List<string> Options;
            public Element Element;
            public Action Tap;
        }

        /// <summary>Walks elements in tree order, turning each visible one into a node.</summary>
        sealed class Walker
        {
            readonly List<Node> nodes;
            string lastText;

            public Walker(List<Node> nodes) => this.nodes = nodes;

            /// <summary>Inside a tappable layout, plain text is part of the layout's own line.</summary>
            public void Walk(Element element, bool quiet)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    return;
                }

                bool tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
                Action tapGesture = () => SendTapped((View)element);
                switch (element)
                {
                    case Label label:
                        string text = Clean(label.FormattedText?.ToString() ?? label.Text);
                        if (tappable)
                        {
                            Add(element, "tap", text, "[tap: " + text + "]", tapGesture);
                        }
                        else if (!quiet && text.Length > 0)
                        {
                            Add(element, "text", text, text, null);
                            lastText = text;
                        }

                        return;
                    case Button button:
                        // A button showing only an image is named as an ImageButton is.
                        string buttonText = string.IsNullOrEmpty(button.Text) ? button.AutomationId ?? IconName(button.ImageSource) : button.Text;
                        Add(element, "button", buttonText, "[button: " + buttonText + "]" + (button.IsEnabled ? "" : " (disabled)"), () => Click(button));
                        return;
                    case ImageButton imageButton:
                        string icon = imageButton.AutomationId ?? IconName(imageButton.Source);
                        // An ImageButton is only sent Clicked, without the Pressed and Released
                        // that a finger on a phone raises first.
                        Add(element, "button", icon, "[button: " + icon + "]", imageButton.SendClicked);
                        return;
                    case InputView input when input is Entry || input is Editor:
                        string placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
                        string shown = (input as Entry)?.IsPassword == true ? new string('*', input.Text?.Length ?? 0) : input.Text;
                        Add(element, "entry", placeholder, "[entry " + placeholder + ": " + shown + "]", null);
                        return;
                    case Switch toggle:
                        Add(element, "switch", null, "[switch " + (toggle.IsToggled ? "on" : "off") + "]", null);
                        return;
                    case CheckBox check:
                        Add(element, "switch", null, "[checkbox " + (check.IsChecked ? "on" : "off") + "]", null);
                        return;
                    case RadioButton radio:
                        string content = radio.Content?.ToString();
                        Add(element, "button", content, "[radio " + content + " " + (radio.IsChecked ? "on" : "off") + "]", () => radio.IsChecked = true);
                        return;
                    case Slider slider:
                        Add(element, "slider", null, "[slider " + slider.Value.ToString(CultureInfo.InvariantCulture) + "]", null);
                        return;
                    case Stepper stepper:
                        Add(element, "slider", null, "[stepper " + stepper.Value.ToString(CultureInfo.InvariantCulture) + "]", null);
                        return;
                    case Picker picker:
                        Add(element, "picker", picker.Title, "[picker " + picker.Title + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + "]", null)
                            .Options = picker.Items.ToList();
                        return;
                    case DatePicker date:
                        Add(element, "picker", null, "[date " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "]", null);
                        return;
                    case TimePicker time:
                        Add(element, "picker", null, "[time " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) + "]", null);
                        return;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning)
                        {
                            Add(element, "text", null, "(busy)", null);
                        }

                        return;
                    case Image image:
                        if (tappable)
                        {
                            Add(element, "tap", IconName(image.Source), "[tap: " + IconName(image.Source) + "]", tapGesture);
                        }

                        return;
                    case ListView list:
                        if (list.IsPullToRefreshEnabled && list.IsEnabled)
                        {
                            Add(element, "pull", null, "[pull to refresh]" + (list.IsRefreshing ? " (refreshing)" : ""), list.BeginRefresh);
                        }

                        WalkList(list);
                        return;
                    case RefreshView refresh when refresh.IsEnabled:
                        Add(element, "pull", null, "[pull to refresh]" + (refresh.IsRefreshing ? " (refreshing)" : ""), () => refresh.IsRefreshing = true);
                        break;
                    case ItemsView items:
                        WalkItems(items);
                        return;
                    case View canvas when canvas.GetType().FullName == "SkiaSharp.Views.Forms.SKCanvasView":
                        Add(element, "canvas", canvas.AutomationId, "[canvas: " + canvas.AutomationId + "]", null);
                        return;
                    case View segments when segments.GetType().FullName == "Plugin.Segmented.Control.SegmentedControl":
                        List<string> options = ((IEnumerable)segments.GetType().GetProperty("Children").GetValue(segments))
                            .Cast<object>().Select(o => (string)o.GetType().GetProperty("Text").GetValue(o)).ToList();
                        int selected = (int)segments.GetType().GetProperty("SelectedSegment").GetValue(segments);
                        Add(element, "picker", null, "[segments: " + string.Join(" | ", options.Select((o, i) => i == selected ? "*" + o + "*" : o)) + "]", null).Options = options;
                        return;
                }

                if (tappable)
                {
                    string text = TextOf(element);
                    if (text.Length == 0)
                    {
                        text = element.AutomationId ?? IconName(element.GetType().GetProperty("ResourceId")?.GetValue(element) as string);
                    }

                    Add(element, "tap", text, "[tap: " + text + "]", tapGesture);
                    quiet = true;
                }

                foreach (Element child in ((IElementController)element).LogicalChildren)
                {
                    Walk(child, quiet);
                }
            }

            Node Add(Element element, string kind, string text, string line, Action tap)
            {
                var node = new Node { Element = element, Kind = kind, Text = Clean(text), Label = lastText, Line = line, Tap = tap };
                nodes.Add(node);
                return node;
            }

            /// <summary>The header, then each cell as its adapter shows it (group headers included); a tap goes to the ListView.</summary>
            void WalkList(ListView list)
            {
                if (list.Header is View header)
                {
                    Walk(header, false);
                }

                ITemplatedItemsList<Cell> items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                int groups = list.IsGroupingEnabled ? items.Count : 1;
                for (int g = 0; g < groups; g++)
                {
                    ITemplatedItemsList<Cell> group = list.IsGroupingEnabled ? items.GetGroup(g) : items;
                    if (list.IsGroupingEnabled)
                    {
                        nodes.Add(new Node { Line = "= " + CellText(group.HeaderContent) + " =" });
                    }

                    for (int i = 0; i < group.Count; i++)
                    {
                        Cell cell = group[i];
                        int groupIndex = g;
                        int index = i;
                        Action tap = list.IsGroupingEnabled ? () => list.NotifyRowTapped(groupIndex, index, cell) : (Action)(() => list.NotifyRowTapped(index, cell));
                        Row(cell, CellText(cell), tap);
                        if (cell is SwitchCell switchCell)
                        {
                            Add(cell, "switch", switchCell.Text, "  [switch " + (switchCell.On ? "on" : "off") + "]", null);
                        }
                    }
                }

                if (list.Footer is View footer)
                {
                    Walk(footer, false);
                }
            }

            /// <summary>The views the platform realized for the items; a tap selects the item when the view allows it.</summary>
            void WalkItems(ItemsView items)
            {
                foreach (View view in ((IElementController)items).LogicalChildren.OfType<View>())
                {
                    if (items is StructuredItemsView structured && view == structured.Header)
                    {
                        Walk(view, false);
                        continue;
                    }

                    Action tap = null;
                    object item = view.BindingContext;
                    if (items is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                    {
                        tap = () => selectable.SelectedItem = item;
                    }
                    else if (items is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple)
                    {
                        tap = () =>
                        {
                            if (!multiple.SelectedItems.Remove(item))
                            {
                                multiple.SelectedItems.Add(item);
                            }
                        };
                    }

                    if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    {
                        Action select = tap;
                        tap = () =>
                        {
                            select?.Invoke();
                            SendTapped(view);
                        };
                    }

                    Row(view, TextOf(view), tap);
                }
            }

            /// <summary>A row line, then the row's own interactive elements.</summary>
            void Row(Element row, string text, Action tap)
            {
                Add(row, "row", text, "- " + text, tap);
                // The row's own elements are found by the row's text (e.g. "slide Patio 50").
                string before = lastText;
                lastText = text;
                foreach (Element child in row is ViewCell cell && cell.View != null ? new Element[] { cell.View } : ((IElementController)row).LogicalChildren.ToArray())
                {
                    Walk(child, true);
                }

                lastText = before;
            }

            static string CellText(Cell cell)
            {
                switch (cell)
                {
                    case TextCell text:
                        return Clean(text.Text + " " + text.Detail);
                    case SwitchCell toggle:
                        return Clean(toggle.Text);
                    case EntryCell entry:
                        return Clean(entry.Label + " " + entry.Text);
                    case ViewCell view when view.View != null:
                        return TextOf(view.View);
                    default:
                        return "";
                }
            }

            /// <summary>The visible text inside an element, joined by spaces.</summary>
            static string TextOf(Element element)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    return "";
                }

                string own = element switch
                {
                    Label label => label.FormattedText?.ToString() ?? label.Text,
                    Button button => button.Text,
                    InputView input => input.Text,
                    _ => null,
                };
                IEnumerable<string> parts = new[] { own }.Concat(((IElementController)element).LogicalChildren.Select(TextOf));
                return Clean(string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p))));
            }

            public static string IconName(object source)
            {
                string file = (source as FileImageSource)?.File ?? source as string;
                if (string.IsNullOrEmpty(file))
                {
                    return "icon";
                }

                string[] parts = file.Split('.', '/');
                return parts.Length > 1 ? parts[parts.Length - 2] : file;
            }

            static void SendTapped(View view)
            {
                List<TapGestureRecognizer> taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                // When every recognizer needs two or more taps, the first one is still fired by
                // this single tap, where a phone would need that many taps.
                foreach (TapGestureRecognizer tap in taps.Where(t => t.NumberOfTapsRequired <= 1).DefaultIfEmpty(taps[0]))
                {
                    tap.SendTapped(view);
                }
            }

            /// <summary>A finger down and up: through the renderer's touch listener when one takes it, else pressed, released and clicked.</summary>
            static void Click(Button button)
            {
                if (!button.IsEnabled)
                {
                    // A disabled button throws here, while on a phone a tap on it is simply
                    // ignored.
                    throw new InvalidOperationException("'" + button.Text + "' is disabled");
                }

                if (Platform.GetRenderer(button) != null && Platform.GetControl(button) is Android.Views.View control
                    && control.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, 0)))
                {
                    control.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 0, 0, 0));
                    return;
                }

                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
            }
        }
    }
}
