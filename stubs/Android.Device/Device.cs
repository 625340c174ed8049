// Stand-in for the phone (Android and its screen, not here): starts the app's launcher activity as
// Android does, runs the user's commands on the main thread and prints the screen as text.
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
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Application = Xamarin.Forms.Application;
using Loyalty.Mobile.Views.Abstract;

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
        readonly ConditionalWeakTable<ScrollView, object> mScrollViews = new ConditionalWeakTable<ScrollView, object>();
        readonly ConditionalWeakTable<View, object> mRenderers = new ConditionalWeakTable<View, object>();
        // Per list view: the items whose rows have appeared.
        readonly ConditionalWeakTable<ListView, HashSet<object>> mAppeared = new ConditionalWeakTable<ListView, HashSet<object>>();
        // Per collection view: the item it is scrolled to, and the first and last item it shows.
        readonly ConditionalWeakTable<ItemsView, int[]> mShownItems = new ConditionalWeakTable<ItemsView, int[]>();
        Page mShown;
        AlertArguments mAlert;
        bool mInBackground;

        public Device(Assembly app)
        {
            mApp = app;
        }

        /// <summary>
        /// Creates the application, starts the launcher activity (with a tapped push's extras, if
        /// any) and returns the first screen.
        /// </summary>
        public string Start((string Chapter, string ObjectId) push = default)
        {
            // As the platform does, an alert a page asks for is shown as a dialog in front of everything.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) => mAlert = alert);
            ActivityStack.Launch(mApp, push.Chapter == null ? null : intent => intent.PutExtra("chapter", push.Chapter).PutExtra("objectId", push.ObjectId));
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
                    // The finger focuses the entry, the keys type, and the keyboard closes: the entry loses focus.
                    Looper.MainLooper.Post(() =>
                    {
                        ((IVisualElementController)input).SetValueFromRenderer(IsFocusedKey, true);
                        input.Text = words.Length > 2 ? words[2] : "";
                        ((IVisualElementController)input).SetValueFromRenderer(IsFocusedKey, false);
                    });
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
                case "scroll" when n > 0 && n <= mNumbered.Count && mNumbered[n - 1] is VisualElement item:
                    // A swipe that brings the element to the middle of the scroll view holding it.
                    Looper.MainLooper.Post(() =>
                    {
                        var scroll = item.Parent;
                        while (scroll != null && scroll is not ScrollView)
                            scroll = scroll.Parent;
                        if (scroll is ScrollView view)
                        {
                            var to = view.GetScrollPositionForElement(item, ScrollToPosition.Center);
                            ((IScrollViewController)view).SetScrolledPosition(to.X, to.Y);
                        }
                    });
                    break;
                case "scan" when words.Length > 1:
                    // The camera decodes a code in front of it: the scanner view on the screen reports it.
                    Looper.MainLooper.Post(() => Scanner(mShown)?.RaiseScanResult(new ZXing.Result(words[1], null, null, ZXing.BarcodeFormat.EAN_13)));
                    break;
                case "screen":
                    break;
                default:
                    return "commands: tap N, type N TEXT, pull, back, sleep, resume, push CHAPTER OBJECTID, scroll N, scan CODE, screen, quit";
            }
            return Settle();
        }

        /// <summary>Waits for the app to finish its work, shows a new page in front as a phone does, and prints the screen.</summary>
        string Settle()
        {
            var quiet = TimeSpan.FromMilliseconds(300);
            Looper.MainLooper.WaitIdle(quiet, TimeSpan.FromSeconds(15));
            for (var i = 0; i < 10 && (Looper.MainLooper.Invoke(Show) | Looper.MainLooper.Invoke(LayOut)); i++)
                Looper.MainLooper.WaitIdle(quiet, TimeSpan.FromSeconds(15));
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

        /// <summary>Lays the page out as its renderers would: each element, once it has one, takes part in layout.</summary>
        bool LayOut()
        {
            // The lists show their items first, so that the item views they make are laid out with the rest.
            var shown = mShown != null && ShowItems(mShown);
            var laidOut = mShown != null && Enable(mShown);
            if (laidOut)
                mShown.ForceLayout();
            return shown | laidOut | (mShown != null && LayOutMaps());
        }

        /// <summary>
        /// Places the renderers of the maps shown, in pixels, as the platform does in each layout
        /// pass; the pass that first gives one its size is followed by another.
        /// </summary>
        bool LayOutMaps()
        {
            var sized = false;
            var density = Xamarin.Forms.Device.Info.ScalingFactor;
            foreach (var map in Shown(mShown).OfType<Map>().Where(m => m.Width > 0))
                if (Renderer<Map, MapRenderer>(map) is { } renderer)
                {
                    var area = Area(map);
                    sized |= renderer.Width == 0;
                    renderer.Layout((int)(area.Left * density), (int)(area.Top * density), (int)(area.Right * density), (int)(area.Bottom * density));
                }
            return sized;
        }

        /// <summary>
        /// Tells the app which items its laid-out lists show, as the platform's lists do: a list view
        /// raises item appearing for each row it shows for the first time; a collection view, when
        /// the items it shows change, reports a scroll with them, and the remaining-items threshold
        /// once its last ones show. A vertical list shows all its items (this screen has no bottom);
        /// a horizontal one, those its width holds from the item it is scrolled to.
        /// </summary>
        bool ShowItems(Element element)
        {
            if (element is VisualElement { IsVisible: false })
                return false;
            var shown = false;
            var children = element.LogicalChildren.ToList();
            if (element is ListView list && list.Height > 0)
                foreach (var cell in Cells(list).ToList())
                    if (mAppeared.GetOrCreateValue(list).Add(cell.BindingContext))
                    {
                        list.SendCellAppearing(cell);
                        shown = true;
                    }
            if (element is ItemsView items)
            {
                if (!mShownItems.TryGetValue(items, out var state))
                {
                    // As the platform's list does, an item the app scrolls to is shown: laid out in the list.
                    mShownItems.Add(items, state = new[] { 0, -1, -1 });
                    items.ScrollToRequested += ShowItem;
                }
                if (items.Height > 0 && items.ItemsSource != null)
                {
                    var all = items.ItemsSource.Cast<object>().ToList();
                    int first = all.Count == 0 ? -1 : 0, last = all.Count - 1;
                    if (first == 0 && Horizontal(items))
                    {
                        first = last = Math.Min(state[0], all.Count - 1);
                        for (var width = ItemWidth(items, all[first]); width < items.Width && last + 1 < all.Count;)
                            width += ItemWidth(items, all[++last]);
                    }
                    if (first != state[1] || last != state[2])
                    {
                        (state[1], state[2]) = (first, last);
                        items.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = first, CenterItemIndex = (first + last) / 2, LastVisibleItemIndex = last });
                        if (last >= 0 && items.RemainingItemsThreshold >= 0 && all.Count - 1 - last <= items.RemainingItemsThreshold)
                            items.SendRemainingItemsThresholdReached();
                        shown = true;
                    }
                    children = all.Skip(Math.Max(first, 0)).Take(last - first + 1).Select(item => mItemViews.GetValue(item, i => ItemView(items, i))).OfType<Element>().ToList();
                }
            }
            foreach (var child in children)
                shown |= ShowItems(child);
            return shown;
        }

        bool Enable(Element element)
        {
            var enabled = false;
            if (element is VisualElement visual && !(bool)PlatformEnabled.GetValue(visual))
            {
                PlatformEnabled.SetValue(visual, true);
                enabled = true;
                // A map's renderer is made with it, shown or not, so that it takes the app's requests.
                if (element is Map map)
                    Renderer<Map, MapRenderer>(map);
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                enabled |= Enable(child);
            return enabled;
        }

        static ZXing.Net.Mobile.Forms.ZXingScannerView Scanner(Element element) =>
            element is VisualElement { IsVisible: false } ? null
            : element as ZXing.Net.Mobile.Forms.ZXingScannerView
              ?? ((IElementController)element).LogicalChildren.Select(Scanner).FirstOrDefault(s => s != null);

        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        static readonly PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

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
            // The window's own brightness, while the app sets one (a barcode on the screen).
            if (ActivityStack.Top?.Window.Attributes.ScreenBrightness is >= 0 and var brightness)
                screen.AppendLine($"[brightness {brightness}]");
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
                Map map => MapPins(map, screen),
                CheckBox check => check.IsChecked ? "[x]" : "[ ]",
                View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || view is IMotionEventAction => "[tap]",
                _ => null
            };
            if (!string.IsNullOrWhiteSpace(text))
                Line(screen, element, text);
            if (element is ScrollView scroll && !mScrollViews.TryGetValue(scroll, out _))
            {
                // As the platform's scroll view does, a scroll the app asks for moves it and reports it.
                mScrollViews.Add(scroll, null);
                ((IScrollViewController)scroll).ScrollToRequested += ScrollTo;
            }
            if (element is ListView list)
                foreach (var cell in Cells(list))
                    WalkCell(cell, screen);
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
            if (element is SwipeView swipe)
                foreach (var item in swipe.LeftItems.Concat(swipe.RightItems).OfType<SwipeItemView>())
                {
                    Line(screen, (swipe, item), "[swipe]");
                    Walk(item.Content, screen);
                }
        }

        static void ScrollTo(object sender, ScrollToRequestedEventArgs e)
        {
            var scroll = (ScrollView)sender;
            var to = e.Mode == ScrollToMode.Element ? scroll.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
            ((IScrollViewController)scroll).SetScrolledPosition(Math.Max(0, to.X), Math.Max(0, to.Y));
            scroll.SendScrollFinished();
        }

        void ShowItem(object sender, ScrollToRequestEventArgs e)
        {
            var items = (ItemsView)sender;
            var all = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var index = e.Mode == ScrollToMode.Element ? all.IndexOf(e.Item) : e.Index;
            if (index < 0 || index >= all.Count || mItemViews.GetValue(all[index], i => ItemView(items, i)) is not View view)
                return;
            mShownItems.TryGetValue(items, out var state);
            state[0] = index;
            // A page of a horizontal list takes the list's height; an item of a vertical one, the height it asks for.
            view.Layout(new Rectangle(0, 0, items.Width, Horizontal(items) ? items.Height : view.Measure(items.Width, double.PositiveInfinity).Request.Height));
        }

        static bool Horizontal(ItemsView items) =>
            items is StructuredItemsView { ItemsLayout: LinearItemsLayout { Orientation: ItemsLayoutOrientation.Horizontal } };

        double ItemWidth(ItemsView items, object item) =>
            mItemViews.GetValue(item, i => ItemView(items, i)) is not View view ? items.Width
            : view.Width > 0 ? view.Width : view.Measure(double.PositiveInfinity, items.Height).Request.Width;

        /// <summary>The rows of the list: with grouping, each group's header and then its items.</summary>
        static IEnumerable<Cell> Cells(ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var group = 0;
            foreach (Cell cell in cells)
            {
                yield return cell;
                if (list.IsGroupingEnabled)
                    foreach (Cell item in cells.GetGroup(group++))
                        yield return item;
            }
        }

        void WalkCell(Cell cell, StringBuilder screen)
        {
            Line(screen, cell, "[item] " + (cell as TextCell)?.Text);
            if (cell is ViewCell viewCell)
                Walk(viewCell.View, screen);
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
        /// The scripts the app asked the page to run follow, one [script] line each (none is run).
        /// </summary>
        string WebPage(WebView web, string html, StringBuilder screen)
        {
            var native = NativeWebView(web);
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
            foreach (var script in native?.Scripts ?? new List<string>())
                Line(screen, web, "[script] " + script);
            return null;
        }

        /// <summary>The native web view of the renderer registered for the web view.</summary>
        Android.Webkit.WebView NativeWebView(WebView web) => Renderer<WebView, Xamarin.Forms.Platform.Android.WebViewRenderer>(web)?.Control;

        /// <summary>The map as its pins, a line each with its label; [pin*] where the renderer has shown the marker's info window.</summary>
        string MapPins(Map map, StringBuilder screen)
        {
            var renderer = Renderer<Map, MapRenderer>(map);
            foreach (var pin in map.Pins)
                Line(screen, pin, (renderer?.GetMarkerForPin(pin).IsInfoWindowShown == true ? "[pin*] " : "[pin] ") + pin.Label);
            return null;
        }

        /// <summary>The renderer registered for the view, made as the platform makes it when it shows the view.</summary>
        TRenderer Renderer<TView, TRenderer>(TView view) where TView : View where TRenderer : Xamarin.Forms.Platform.Android.VisualElementRenderer<TView> =>
            (TRenderer)mRenderers.GetValue(view, v =>
            {
                if (Registrar.Registered.GetHandlerTypeForObject(v) is not Type type)
                    return null;
                var renderer = (TRenderer)Activator.CreateInstance(type, ActivityStack.Top);
                renderer.SetElement((TView)v);
                return renderer;
            });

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
                    // The page's script hands the argument to the object the app registered under the name the script calls.
                    var interfaces = NativeWebView(click.Item1)?.JavascriptInterfaces ?? new Dictionary<string, Java.Lang.Object>();
                    var call = Regex.Matches(((HtmlWebViewSource)click.Item1.Source).Html, @"<script\b[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .SelectMany(script => Regex.Matches(script.Groups[1].Value, @"\b(\w+)\.(\w+)\(")).FirstOrDefault(c => interfaces.ContainsKey(c.Groups[1].Value));
                    var bridge = call == null ? null : interfaces[call.Groups[1].Value];
                    // Only the methods marked for scripts are reached, by their Java name.
                    bridge?.GetType().GetMethods().FirstOrDefault(m => m.IsDefined(typeof(Android.Webkit.JavascriptInterfaceAttribute))
                        && m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == call.Groups[2].Value)?.Invoke(bridge, new object[] { click.Item2 });
                    return;
                case ValueTuple<SwipeView, SwipeItemView>(var swipe, var swipeItem):
                    // A full swipe that reveals the item, then a tap on it.
                    var direction = swipe.LeftItems.Contains(swipeItem) ? SwipeDirection.Right : SwipeDirection.Left;
                    var controller = (ISwipeViewController)swipe;
                    controller.SendSwipeStarted(new SwipeStartedEventArgs(direction));
                    controller.SendSwipeChanging(new SwipeChangingEventArgs(direction, direction == SwipeDirection.Right ? swipe.Width : -swipe.Width));
                    controller.SendSwipeEnded(new SwipeEndedEventArgs(direction, true));
                    swipeItem.OnInvoked();
                    return;
            }
            for (var element = target as Element; element != null; element = element.Parent)
                switch (element)
                {
                    // A finger passes through an input-transparent element, and what such a layout holds, to what lies under it.
                    case VisualElement when PassesTaps(element):
                        continue;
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
                    case IMotionEventAction press:
                        press.OnDown();
                        press.OnUp();
                        return;
                    case View item when item.Parent is SelectableItemsView { SelectionMode: not SelectionMode.None } items:
                        items.SelectedItem = item.BindingContext;
                        return;
                }
            // A finger on a picture lands on the web view above it, whose renderer passes the point on.
            if (target is Image picture && Pictures().FirstOrDefault(p => p.Item1 == picture).Item2 is WebView web)
                ((ICommand)web.GetType().GetProperty("AccessAreaPressedCommand").GetValue(web)).Execute(Area(picture).Center.Offset(-Area(web).X, -Area(web).Y));
        }

        static bool PassesTaps(Element element, bool itself = true) =>
            element is VisualElement { InputTransparent: true } visual && (itself || visual is not Layout { CascadeInputTransparent: false })
            || element.Parent != null && PassesTaps(element.Parent, false);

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
