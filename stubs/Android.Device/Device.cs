using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Android.Device
{
    /// <summary>
    /// Starts the app as Android does, runs the user's commands on its main thread, and shows the
    /// screen: the visible elements of the page in front, numbered, with their text.
    /// </summary>
    public sealed class Device
    {
        readonly Assembly mApp;
        readonly List<object> mNumbered = new List<object>();
        readonly ConditionalWeakTable<object, View> mItemViews = new ConditionalWeakTable<object, View>();
        Page mShown;
        AlertArguments mAlert;
        bool mInBackground;

        public Device(Assembly app)
        {
            mApp = app;
        }

        /// <summary>Creates the application, starts the launcher activity and returns the first screen.</summary>
        public string Start()
        {
            // As the platform does, an alert a page asks for is shown as a dialog in front of everything.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) => mAlert = alert);
            ActivityStack.Launch(mApp);
            return Settle();
        }

        /// <summary>Runs one command and returns the screen after it.</summary>
        public string Run(string command)
        {
            var words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            int n = words.Length > 1 && int.TryParse(words[1], out var number) ? number : 0;
            switch (words[0])
            {
                case "tap" when n > 0 && n <= mNumbered.Count:
                    Looper.MainLooper.Post(() => Tap(mNumbered[n - 1]));
                    break;
                case "type" when n > 0 && n <= mNumbered.Count && mNumbered[n - 1] is InputView input:
                    Looper.MainLooper.Post(() => input.Text = words.Length > 2 ? words[2] : "");
                    break;
                case "pull":
                    Looper.MainLooper.Post(Pull);
                    break;
                case "back":
                    Looper.MainLooper.Post(Back);
                    break;
                case "sleep":
                    mInBackground = true;
                    ActivityStack.Pause();
                    break;
                case "resume":
                    mInBackground = false;
                    ActivityStack.Resume();
                    break;
                case "push" when words.Length > 2:
                    // The push arrives first, then its notification is tapped.
                    ((Plugin.FirebasePushNotification.PushNotificationReceiver)Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current)
                        .Receive(new Dictionary<string, object> { ["chapter"] = words[1], ["objectId"] = words[2] });
                    // A tapped notification opens the app's launch activity with the push's extras.
                    var launcher = mApp.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                    mInBackground = false;
                    ActivityStack.Start(new Intent(Android.App.Application.Context, launcher).PutExtra("chapter", words[1]).PutExtra("objectId", words[2]));
                    break;
                case "screen":
                    break;
                default:
                    return "commands: tap N, type N TEXT, pull, back, sleep, resume, push CHAPTER OBJECTID, screen, quit";
            }
            return Settle();
        }

        /// <summary>Waits for the app to finish its work, shows a new page in front as a phone does, and prints the screen.</summary>
        string Settle()
        {
            var quiet = TimeSpan.FromMilliseconds(300);
            Looper.MainLooper.WaitIdle(quiet, TimeSpan.FromSeconds(15));
            if (Looper.MainLooper.Invoke(Show))
                Looper.MainLooper.WaitIdle(quiet, TimeSpan.FromSeconds(15));
            if (Looper.MainLooper.Invoke(() => mShown != null && Realize(mShown)))
            {
                Looper.MainLooper.Invoke(() => { mShown.ForceLayout(); return true; });
                Looper.MainLooper.WaitIdle(quiet, TimeSpan.FromSeconds(15));
            }
            return Looper.MainLooper.Invoke(Render);
        }

        static Page Front()
        {
            var main = Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        bool Show()
        {
            var page = Front();
            if (page == mShown)
                return false;
            mShown?.SendDisappearing();
            mShown = page;
            // The platform shows the page, and then what the page asked of it before (its alerts).
            if (page != null)
                page.IsPlatformEnabled = true;
            page?.Layout(new Rectangle(0, 0, Xamarin.Forms.Device.Info.ScaledScreenSize.Width, Xamarin.Forms.Device.Info.ScaledScreenSize.Height));
            page?.SendAppearing();
            return true;
        }

        /// <summary>Marks each element as having its native view, as a renderer does, so Forms lays it out; true when one was new.</summary>
        static bool Realize(Element element)
        {
            var realized = false;
            if (element is VisualElement { IsPlatformEnabled: false } visual)
            {
                visual.IsPlatformEnabled = true;
                realized = true;
            }
            foreach (var child in element.LogicalChildren)
                realized |= Realize(child);
            return realized;
        }

        string Render()
        {
            mNumbered.Clear();
            var screen = new StringBuilder();
            if (mInBackground)
                return "(the app is in the background)";
            if (mShown == null)
                return "(no page)";
            if (mAlert != null)
            {
                Line(screen, mAlert, "[alert] " + mAlert.Title);
                Line(screen, mAlert, mAlert.Message);
                foreach (var (caption, result) in new[] { (mAlert.Accept, true), (mAlert.Cancel, false) })
                    if (caption != null)
                        Line(screen, result, "[button] " + caption);
                return screen.ToString().TrimEnd();
            }
            RenderPage(mShown, screen);
            // Pictures a web view above takes the touches of, at the end so the numbers above stay.
            foreach (var (picture, _) in Pictures())
                Line(screen, picture, "[picture] " + ((FileImageSource)picture.Source).File);
            return screen.ToString().TrimEnd();
        }

        void RenderPage(Page page, StringBuilder screen)
        {
            if (!string.IsNullOrEmpty(page.Title))
                screen.AppendLine("== " + page.Title + " ==");
            foreach (var item in page.ToolbarItems)
                Line(screen, item, "[menu] " + item.Text);
            switch (page)
            {
                case NavigationPage navigation:
                    RenderPage(navigation.CurrentPage, screen);
                    break;
                case FlyoutPage flyout:
                    RenderPage(flyout.IsPresented ? flyout.Flyout : flyout.Detail, screen);
                    break;
                case TabbedPage tabbed:
                    foreach (var tab in tabbed.Children)
                        Line(screen, tab, (tab == tabbed.CurrentPage ? "[tab*] " : "[tab] ") + tab.Title);
                    RenderPage(tabbed.CurrentPage, screen);
                    break;
                default:
                    foreach (var child in page.LogicalChildren)
                        Walk(child, screen);
                    break;
            }
        }

        void Walk(Element element, StringBuilder screen)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0))
                return;
            var text = element switch
            {
                Label label => label.FormattedText?.ToString() ?? label.Text,
                Button button => "[button] " + button.Text,
                ImageButton _ => "[button]",
                Image { Source: StreamImageSource } => "[image]",
                Entry entry => "[entry] " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.IsPassword ? "****" : entry.Text),
                Editor editor => "[editor] " + (string.IsNullOrEmpty(editor.Text) ? "(" + editor.Placeholder + ")" : editor.Text),
                Switch toggle => toggle.IsToggled ? "[switch on]" : "[switch off]",
                WebView web when web.Source is HtmlWebViewSource html => WebPage(web, html.Html, screen),
                WebView web when web.Source is UrlWebViewSource url => "[web] " + url.Url,
                CheckBox check => check.IsChecked ? "[x]" : "[ ]",
                View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() => "[tap]",
                _ => null
            };
            if (!string.IsNullOrWhiteSpace(text))
                Line(screen, element, text);
            if (element is ListView list)
                foreach (Cell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                {
                    Line(screen, cell, "[item] " + (cell as TextCell)?.Text);
                    if (cell is ViewCell viewCell)
                        Walk(viewCell.View, screen);
                }
            else if (element is ItemsView items && items.ItemsSource != null)
                foreach (var item in items.ItemsSource)
                {
                    var view = mItemViews.GetValue(item, i => ItemView(items, i));
                    if (view == null)
                        Line(screen, (items, item), "[item] " + item);
                    else
                        Walk(view, screen);
                }
            else
                foreach (var child in element.LogicalChildren)
                    Walk(child, screen);
        }

        /// <summary>The item's view from the item template, as a renderer makes it.</summary>
        static View ItemView(ItemsView items, object item)
        {
            var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
            if (template?.CreateContent() is not View view)
                return null;
            view.BindingContext = item;
            items.AddLogicalChild(view);
            return view;
        }

        /// <summary>
        /// Shows a web page as its text, one line per piece of text; an element with onclick is a
        /// [tap] line (an image with its file name) whose tap runs the script's call with its argument.
        /// </summary>
        string WebPage(WebView web, string html, StringBuilder screen)
        {
            html = Regex.Replace(html ?? "", @"<(script|style|head)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            foreach (Match part in Regex.Matches(html, @"<[^>]*>|[^<]+"))
            {
                var click = Regex.Match(part.Value, @"^<[^>]*onclick=""[^""]*?'([^']*)'");
                var text = WebUtility.HtmlDecode(part.Value).Trim();
                if (click.Success)
                    Line(screen, (web, Regex.Unescape(click.Groups[1].Value)), ("[tap] " + Path.GetFileName(Regex.Match(part.Value, @"src=""([^""]*)""").Groups[1].Value)).TrimEnd());
                else if (!part.Value.StartsWith("<") && text.Length > 0)
                    Line(screen, web, text);
            }
            return null;
        }

        void Line(StringBuilder screen, object target, string text)
        {
            mNumbered.Add(target);
            screen.AppendLine($"{mNumbered.Count,3}  {text}");
        }

        /// <summary>Does what a finger does on the element: the first one that takes a tap, from it outwards.</summary>
        void Tap(object target)
        {
            switch (target)
            {
                case bool result when mAlert != null:
                    var alert = mAlert;
                    mAlert = null;
                    alert.SetResult(result);
                    return;
                case Page tab when tab.Parent is TabbedPage tabbed:
                    tabbed.CurrentPage = tab;
                    return;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return;
                case Cell cell when cell.Parent is ListView list:
                    list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                    return;
                case ValueTuple<ItemsView, object> item when item.Item1 is SelectableItemsView selectable:
                    selectable.SelectedItem = item.Item2;
                    return;
                case ValueTuple<WebView, string> click:
                    // The page's script hands the argument to the app's JS bridge, which passes it to the view.
                    click.Item1.GetType().GetMethod("ExecuteCommand", new[] { typeof(string) })?.Invoke(click.Item1, new object[] { click.Item2 });
                    return;
            }
            for (var element = target as Element; element != null; element = element.Parent)
                switch (element)
                {
                    case IButtonController button when element is VisualElement { IsEnabled: true }:
                        button.SendClicked();
                        return;
                    case Switch toggle:
                        toggle.IsToggled = !toggle.IsToggled;
                        return;
                    case CheckBox check:
                        check.IsChecked = !check.IsChecked;
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap:
                        tap.SendTapped(view);
                        return;
                    case View item when item.Parent is SelectableItemsView { SelectionMode: not SelectionMode.None } items:
                        items.SelectedItem = item.BindingContext;
                        return;
                }
            // A finger on a picture lands on the web view above it, whose renderer passes the point on.
            if (target is Image picture && Pictures().FirstOrDefault(p => p.Item1 == picture).Item2 is WebView web)
                ((ICommand)web.GetType().GetProperty("AccessAreaPressedCommand").GetValue(web)).Execute(Area(picture).Center.Offset(-Area(web).X, -Area(web).Y));
        }

        /// <summary>A pull on the front-most refreshable layout shows its spinner and runs its refresh, as its renderer does.</summary>
        void Pull()
        {
            var pull = Shown(mShown).OfType<PullToRefreshLayout>().LastOrDefault(p => p.IsPullToRefreshEnabled && p.RefreshCommand != null);
            if (pull == null || !pull.RefreshCommand.CanExecute(null))
                return;
            pull.IsRefreshing = true;
            pull.RefreshCommand.Execute(null);
        }

        /// <summary>The visible elements, in the order they are drawn.</summary>
        static IEnumerable<Element> Shown(Element element)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0))
                return Enumerable.Empty<Element>();
            return Enumerable.Prepend(element.LogicalChildren.SelectMany(Shown), element);
        }

        /// <summary>
        /// Images with no text of their own under a web view drawn above them whose renderer takes
        /// touches (AccessAreaPressedCommand, with the point in the web view), and that web view.
        /// </summary>
        List<(Image, WebView)> Pictures()
        {
            var shown = Shown(mShown).ToList();
            return shown.OfType<Image>().Where(i => i.Source is FileImageSource)
                .Select(i => (i, shown.Skip(shown.IndexOf(i)).OfType<WebView>().LastOrDefault(w => Area(w).Contains(Area(i).Center))))
                .Where(p => p.Item2?.GetType().GetProperty("AccessAreaPressedCommand")?.GetValue(p.Item2) is ICommand)
                // not covered by a view with a background drawn after the web view
                .Where(p => !shown.Skip(shown.IndexOf(p.Item2)).OfType<VisualElement>().Any(v => v.BackgroundColor.A > 0 && Area(v).Contains(Area(p.Item1).Center)))
                .ToList();
        }

        static Rectangle Area(VisualElement element)
        {
            var area = element.Bounds;
            for (var parent = element.Parent as VisualElement; parent is not (null or Page); parent = parent.Parent as VisualElement)
                area = area.Offset(parent.X, parent.Y);
            return area;
        }

        /// <summary>Back goes to the page in front; unhandled on the last page, it sends the app to the background.</summary>
        void Back()
        {
            if (mAlert != null)
            {
                Tap(false);
                return;
            }
            var page = Front();
            if (page == null || page.SendBackButtonPressed())
                return;
            if (page.Navigation.ModalStack.Count > 0)
            {
                page.Navigation.PopModalAsync();
                return;
            }
            mInBackground = true;
            ActivityStack.Pause();
        }
    }
}
