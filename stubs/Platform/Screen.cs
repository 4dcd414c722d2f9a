// Stand-in for the phone: the display and the touch screen — prints the page on top and reads one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SymeVex.Services.Interfaces;
using SymeVex.Services.Shared;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace SymeVex.Platform
{
    public sealed class Screen
    {
        private const int IdleMs = 150;
        private const int StuckMs = 5000;   // an async-void operation waiting on nothing we can see counts as idle after this

        private sealed class OpenAlert
        {
            public string Title, Message, Accept, Cancel;
            public TaskCompletionSource<bool> Answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private sealed class Prompt
        {
            public bool Secret;
            public TaskCompletionSource<string> Line = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private readonly TextReader input;
        private readonly TextWriter output;
        private readonly bool echo;
        private readonly UiLoop loop;
        private readonly object inputGate = new object();
        private readonly Queue<Prompt> prompts = new Queue<Prompt>();
        private readonly List<OpenAlert> alerts = new List<OpenAlert>();
        private bool commandWanted, commandRequested, inputStopped, quit, dirty;
        private int promptsWaiting;

        public static Screen Current { get; private set; }

        private Screen(TextReader input, TextWriter output, UiLoop loop)
        {
            this.input = input;
            this.output = output;
            this.loop = loop;
            echo = !ReferenceEquals(input, Console.In) || Console.IsInputRedirected;
        }

        // Runs the UI loop on the calling thread: creates the app inside it, starts it, prints the page on top whenever
        // the app is idle and takes the next command. Returns on `quit` or at the end of the input.
        public static void Run(Func<Application> createApp, TextReader input, TextWriter output)
        {
            HttpWatch.Subscribe();
            SynchronizationContext previousContext = SynchronizationContext.Current;
            Action<Action> previousPost = StandInPlatform.Post;
            var previousAlert = StandInPlatform.Alert;
            var loop = new UiLoop();
            var screen = new Screen(input, output, loop);
            Current = screen;
            SynchronizationContext.SetSynchronizationContext(loop);
            loop.Error = e => screen.Error(e);
            StandInPlatform.Post = action => loop.Post(_ => action(), null);
            StandInPlatform.Alert = screen.ShowAlert;
            var reader = new Thread(screen.ReadInput) { IsBackground = true, Name = "screen input" };
            try
            {
                loop.Post(_ =>
                {
                    Application app = createApp();
                    StandInPlatform.Start(app);
                }, null);
                reader.Start();
                screen.RunLoop();
            }
            finally
            {
                lock (screen.inputGate)
                {
                    screen.inputStopped = true;
                    Monitor.PulseAll(screen.inputGate);
                }
                loop.Detach();
                StandInPlatform.Post = previousPost;
                StandInPlatform.Alert = previousAlert;
                SynchronizationContext.SetSynchronizationContext(previousContext);
                Current = null;
            }
        }

        private void RunLoop()
        {
            while (!quit)
            {
                if (loop.RunOne(15))
                {
                    dirty = true;
                    continue;
                }
                if (Volatile.Read(ref promptsWaiting) > 0) continue;   // the browser is reading from the input
                bool alertOpen;
                lock (alerts) alertOpen = alerts.Count > 0;
                long quiet = loop.QuietFor;
                bool idle = loop.QueueEmpty && HttpWatch.InFlight == 0 && quiet >= IdleMs
                    && (loop.PendingOperations == 0 || alertOpen || quiet >= StuckMs);
                if (!idle) continue;
                if (dirty)
                {
                    dirty = false;
                    Print();
                }
                if (!commandRequested)
                {
                    commandRequested = true;
                    lock (inputGate)
                    {
                        commandWanted = true;
                        Monitor.PulseAll(inputGate);
                    }
                }
            }
        }

        // The only reader of the input: lines go to a waiting prompt (the browser) first, else they are commands.
        private void ReadInput()
        {
            while (true)
            {
                bool forPrompt;
                lock (inputGate)
                {
                    while (!inputStopped && !commandWanted && prompts.Count == 0) Monitor.Wait(inputGate);
                    if (inputStopped) return;
                    forPrompt = prompts.Count > 0;
                }
                if (!forPrompt) Write("> ");
                string line;
                try { line = input.ReadLine(); }
                catch (Exception) { line = null; }
                lock (inputGate)
                {
                    if (inputStopped) return;
                    if (prompts.Count > 0)
                    {
                        Prompt prompt = prompts.Dequeue();
                        if (echo) WriteLine(line == null ? "" : prompt.Secret ? new string('*', line.Length) : line);
                        prompt.Line.TrySetResult(line);
                        continue;
                    }
                    commandWanted = false;
                    if (echo) WriteLine(line ?? "");
                    if (line == null) inputStopped = true;
                }
                loop.Post(_ => Execute(line), null);
                if (line == null) return;
            }
        }

        // Asks for one line of input (the browser's user name and password), off the UI thread.
        public Task<string> ReadLineAsync(string promptText, bool secret)
        {
            var prompt = new Prompt { Secret = secret };
            Interlocked.Increment(ref promptsWaiting);
            Write(promptText);
            lock (inputGate)
            {
                if (inputStopped) prompt.Line.TrySetResult(null);
                else
                {
                    prompts.Enqueue(prompt);
                    Monitor.PulseAll(inputGate);
                }
            }
            return prompt.Line.Task.ContinueWith(t =>
            {
                Interlocked.Decrement(ref promptsWaiting);
                loop.Touch();
                return t.Result;
            }, TaskScheduler.Default);
        }

        public void WriteLine(string text) => Write(text + Environment.NewLine);

        public void Write(string text)
        {
            lock (output)
            {
                output.Write(text);
                output.Flush();
            }
        }

        private void Error(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            WriteLine("! " + e.GetType().Name + ": " + PageText.OneLine(e.Message));
        }

        private Task<bool> ShowAlert(Page page, string title, string message, string accept, string cancel)
        {
            // Other commands still reach the page while an alert is open, whereas on the phone the
            // dialog covers the page until it is answered.
            var alert = new OpenAlert { Title = title, Message = message, Accept = accept, Cancel = cancel };
            lock (alerts) alerts.Add(alert);
            loop.Post(_ => { }, null);
            return alert.Answer.Task;
        }

        private void Print()
        {
            string text;
            try
            {
                text = PageText.Of(StandInPlatform.TopPage()).Render();
            }
            catch (Exception e)
            {
                text = "! cannot show the page: " + e.GetType().Name + ": " + PageText.OneLine(e.Message) + Environment.NewLine;
            }
            lock (alerts)
            {
                if (alerts.Count > 0)
                {
                    OpenAlert a = alerts[0];
                    text += "alert: " + PageText.OneLine(a.Title) + ": " + PageText.OneLine(a.Message) + " "
                        + string.Join(" ", new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => "[" + b + "]"))
                        + (alerts.Count > 1 ? " (+" + (alerts.Count - 1) + " more)" : "") + Environment.NewLine;
                }
            }
            Write(Environment.NewLine + text);
        }

        public const string Help = "commands: tap <button/toolbar item/text>, type <entry #> <text>, pick <picker title or #> <item>, "
            + "toggle <switch #>, set <input #> <number>, select <row #>, expand <header>, tab <title>, alert <answer>, "
            + "notify <text>, refresh, back, offline, online, sleep, resume, show, quit";

        private static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(element.LogicalChildren.SelectMany(Descendants));

        // Runs one command on the UI thread.
        private void Execute(string line)
        {
            commandRequested = false;
            dirty = true;
            if (line == null)
            {
                quit = true;
                return;
            }
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                string problem = Run(verb, arg);
                if (problem != null) WriteLine("! " + problem);
            }
            catch (Exception e)
            {
                Error(e);
            }
        }

        private string Run(string verb, string arg)
        {
            Application app = Application.Current;
            switch (verb)
            {
                case "quit":
                case "exit":
                    quit = true;
                    return null;
                case "show":
                    return null;
                case "help":
                    WriteLine(Help);
                    return null;
                case "offline":
                    StandInPlatform.Online = false;
                    return null;
                case "online":
                    StandInPlatform.Online = true;
                    return null;
                case "sleep":
                    StandInPlatform.Sleep(app);
                    return null;
                case "resume":
                    StandInPlatform.Resume(app);
                    return null;
                case "notify":
                    NotificationServiceContainer.Resolve<IPushNotificationActionService>().TriggerAction(arg);
                    return null;
                case "alert":
                    return AnswerAlert(arg);
                case "tab":
                    return Tab(arg);
                case "back":
                    return Back(app);
            }
            PageText page = PageText.Of(StandInPlatform.TopPage());
            switch (verb)
            {
                case "tap":
                    {
                        // "tap <name> #k" picks the k-th of several controls with the same name.
                        int nth = 1;
                        Match m = Regex.Match(arg, @"^(.*\S)\s+#(\d+)$");
                        if (m.Success)
                        {
                            arg = m.Groups[1].Value;
                            nth = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                        }
                        List<PageText.Target> found = Matches(page.Taps, t => t.Names, arg);
                        if (found.Count < nth) return "nothing to tap named '" + arg + "'" + (nth > 1 ? " #" + nth + " (" + found.Count + " found)" : "");
                        PageText.Target target = found[nth - 1];
                        if (target.Element != null && !target.Element.IsEnabled) return "'" + arg + "' is disabled";
                        // For a button this raises Clicked and its Command only, without the
                        // Pressed and Released events that a finger on the phone also raises.
                        target.Act();
                        return null;
                    }
                case "refresh":
                    {
                        // Pull-to-refresh: the page's RefreshView starts refreshing, which runs its Command.
                        RefreshView refreshView = Descendants(page.Page).OfType<RefreshView>().FirstOrDefault(v => v.IsVisible);
                        if (refreshView == null) return "nothing to pull to refresh";
                        refreshView.IsRefreshing = true;
                        return null;
                    }
                case "expand":
                    {
                        RadExpander expander = Find(page.Expanders, e => new[] { e.HeaderText, e.StyleId }, arg);
                        if (expander == null) return "no expander '" + arg + "'";
                        expander.Toggle();
                        return null;
                    }
                case "type":
                    {
                        string text = SplitNumber(arg, out int n);
                        if (n < 1 || n > page.Entries.Count) return "no entry #" + n + " (" + page.Entries.Count + " shown)";
                        // Setting Text raises one TextChanged with the whole text, while typing on
                        // the phone changes it one character at a time; Completed is not raised.
                        page.Entries[n - 1].Text = text;
                        return null;
                    }
                case "toggle":
                    {
                        SplitNumber(arg, out int n);
                        if (n < 1 || n > page.Switches.Count) return "no switch #" + n + " (" + page.Switches.Count + " shown)";
                        if (page.Switches[n - 1] is Switch s) s.IsToggled = !s.IsToggled;
                        else if (page.Switches[n - 1] is RadCheckBox c) c.IsChecked = c.IsChecked != true;
                        return null;
                    }
                case "set":
                    {
                        string text = SplitNumber(arg, out int n);
                        if (n < 1 || n > page.Inputs.Count) return "no input #" + n + " (" + page.Inputs.Count + " shown)";
                        if (text.Length == 0)
                        {
                            page.Inputs[n - 1].Value = null;
                            return null;
                        }
                        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) return "not a number: " + text;
                        page.Inputs[n - 1].Value = value;
                        return null;
                    }
                case "select":
                    {
                        SplitNumber(arg, out int n);
                        if (n < 1 || n > page.Rows.Count) return "no row #" + n + " (" + page.Rows.Count + " shown)";
                        page.Rows[n - 1].Grid.SelectItem(page.Rows[n - 1].Item);
                        return null;
                    }
                case "pick":
                    return Pick(page, arg);
            }
            return "unknown command '" + verb + "' (try help)";
        }

        private string Pick(PageText page, string arg)
        {
            View control = null;
            string itemText = null;
            string rest = SplitNumber(arg, out int n);
            if (n > 0)
            {
                if (n > page.Pickers.Count) return "no picker #" + n + " (" + page.Pickers.Count + " shown)";
                control = page.Pickers[n - 1];
                itemText = rest;
            }
            else
            {
                // The longest leading words that name a picker by its title; else the open picker.
                string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (int k = words.Length - 1; k >= 1 && control == null; k--)
                {
                    string title = string.Join(" ", words.Take(k));
                    control = page.Pickers.FirstOrDefault(p => string.Equals(TitleOf(p), title, StringComparison.OrdinalIgnoreCase));
                    if (control != null) itemText = string.Join(" ", words.Skip(k));
                }
                if (control == null)
                {
                    if (page.OpenPickers.Count > 0) control = page.OpenPickers[0];
                    else if (page.Pickers.Count == 1) control = page.Pickers[0];
                    else return "which picker? pick <title or #> <item>";
                    itemText = arg;
                }
            }
            if (control is Picker picker)
            {
                int index = IndexOf(picker.Items.ToList(), itemText);
                if (index < 0) return "no item '" + itemText + "' in " + TitleOf(picker) + ": " + string.Join(" | ", picker.Items);
                picker.SelectedIndex = index;
                picker.Unfocus();
                return null;
            }
            var combo = (RadComboBox)control;
            List<object> items = (combo.ItemsSource ?? new object[0]).Cast<object>().ToList();
            int i = IndexOf(items.Select(combo.DisplayText).ToList(), itemText);
            if (i < 0) return "no item '" + itemText + "' in " + TitleOf(combo);
            if (!combo.SelectedItems.Contains(items[i])) combo.SelectedItems.Add(items[i]);
            return null;
        }

        private static string TitleOf(View control) => control is Picker p ? p.Title : (control as RadComboBox)?.Placeholder ?? control.StyleId;

        private static int IndexOf(IList<string> items, string text)
        {
            text = (text ?? "").Trim();
            if (text.StartsWith("#") && int.TryParse(text.Substring(1), out int k) && k >= 1 && k <= items.Count) return k - 1;
            for (int i = 0; i < items.Count; i++)
                if (string.Equals(items[i], text, StringComparison.OrdinalIgnoreCase)) return i;
            for (int i = 0; i < items.Count; i++)
                if (text.Length > 0 && items[i] != null && items[i].IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return i;
            return -1;
        }

        private string Tab(string title)
        {
            TabbedPage tabs = PageText.Of(StandInPlatform.TopPage()).Tabs;
            if (tabs == null) return "no tabs on this page";
            string Squash(string s) => (s ?? "").Replace(" ", "");
            Page tab = Find(tabs.Children, p => new[] { Squash(p.Title), (p as NavigationPage)?.RootPage?.Title }, Squash(title));
            if (tab == null) return "no tab '" + title + "': " + string.Join(" | ", tabs.Children.Select(p => p.Title));
            tabs.CurrentPage = tab;
            return null;
        }

        // The phone's back button: the innermost navigation page that can go back pops its page, else the top modal page is closed.
        private static string Back(Application app)
        {
            // Unlike the phone's back button, this never calls the pages' OnBackButtonPressed, so
            // a page that overrides it to stay open is popped anyway.
            for (Page p = StandInPlatform.TopPage(); p != null; p = p.Parent as Page)
                if (p is NavigationPage nav && nav.StackDepth > 1)
                {
                    nav.PopAsync();
                    return null;
                }
            if (app?.MainPage == null || app.MainPage.Navigation.ModalStack.Count == 0) return "nothing to go back to";
            app.MainPage.Navigation.PopModalAsync();
            return null;
        }

        private string AnswerAlert(string answer)
        {
            OpenAlert alert;
            lock (alerts)
            {
                if (alerts.Count == 0) return "no alert is open";
                alert = alerts[0];
            }
            bool result;
            if (alert.Accept != null && (string.Equals(answer, alert.Accept, StringComparison.OrdinalIgnoreCase) || answer.Length == 0 && alert.Cancel == null))
                result = true;
            else if (alert.Cancel != null && (string.Equals(answer, alert.Cancel, StringComparison.OrdinalIgnoreCase) || answer.Length == 0 && alert.Accept == null))
                result = false;
            else
                return "the alert's buttons are " + string.Join(", ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null));
            lock (alerts) alerts.Remove(alert);
            alert.Answer.TrySetResult(result);
            return null;
        }

        // Exact (case-insensitive) match on any name first, then a name containing the text.
        private static T Find<T>(IEnumerable<T> items, Func<T, IEnumerable<string>> names, string text) where T : class
            => Matches(items, names, text).FirstOrDefault();

        private static List<T> Matches<T>(IEnumerable<T> items, Func<T, IEnumerable<string>> names, string text)
        {
            var list = items.ToList();
            text = (text ?? "").Trim();
            if (text.Length == 0) return new List<T>();
            var exact = list.Where(i => names(i).Any(n => n != null && string.Equals(n.Trim(), text, StringComparison.OrdinalIgnoreCase))).ToList();
            return exact.Count > 0 ? exact : list.Where(i => names(i).Any(n => n != null && n.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        // "#3 rest" or "3 rest" → 3 and "rest"; no number → 0 and the whole text.
        private static string SplitNumber(string arg, out int number)
        {
            number = 0;
            int space = arg.IndexOf(' ');
            string first = space < 0 ? arg : arg.Substring(0, space);
            if (first.StartsWith("#")) first = first.Substring(1);
            if (!int.TryParse(first, NumberStyles.None, CultureInfo.InvariantCulture, out number))
            {
                number = 0;
                return arg;
            }
            return space < 0 ? "" : arg.Substring(space + 1);
        }
    }
}
