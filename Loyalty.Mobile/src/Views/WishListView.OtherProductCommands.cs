/*
 * Exposes wish-list item actions as bindable commands and fills them in once the collection's
 * binding context turns out to be a WishListViewModel. Each command delegates to the view model
 * and adds view-only work: committing also opens a map link for the item, and both removals first
 * ask the user to confirm. Two event handlers end searching when the name entry loses focus and
 * force a layout while the list has no items source.
 */
using Loyalty.Mobile.Models;
using Loyalty.Mobile.Models.Menus;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WishListView : DisposableView
    {
        #region Commands

        /// <summary>
        /// These back the command properties so XAML can bind to them; no default is given, so each
        /// holds null until something assigns it.
        /// </summary>
        public static readonly BindableProperty GetItemCommandProperty = BindableProperty.Create(nameof(GetItemCommand), typeof(ICommand), typeof(WishListView));

        public static readonly BindableProperty CommitItemCommandProperty = BindableProperty.Create(nameof(CommitItemCommand), typeof(ICommand), typeof(WishListView));

        public static readonly BindableProperty RemoveCommitedItemCommandProperty = BindableProperty.Create(nameof(RemoveCommitedItemCommand), typeof(ICommand), typeof(WishListView));

        public static readonly BindableProperty RemoveUncommitedItemCommandProperty = BindableProperty.Create(nameof(RemoveUncommitedItemCommand), typeof(ICommand), typeof(WishListView));

        public static readonly BindableProperty IncreaseQuantityCommandProperty = BindableProperty.Create(nameof(IncreaseQuantityCommand), typeof(ICommand), typeof(WishListView));

        public static readonly BindableProperty DecreaseQuantityCommandProperty = BindableProperty.Create(nameof(DecreaseQuantityCommand), typeof(ICommand), typeof(WishListView));

        public static readonly BindableProperty AddItemCommandProperty = BindableProperty.Create(nameof(AddItemCommand), typeof(ICommand), typeof(WishListView));

        #endregion

        /// <summary>
        /// A bool bindable property with no default given, so it reads false until set.
        /// </summary>
        public static readonly BindableProperty ScrollableContentEnabledProperty = BindableProperty.Create(nameof(ScrollableContentEnabled), typeof(bool), typeof(WishListView));

        public WishListView()
        {
            InitializeComponent();

            // The view model is only known once the collection gets its binding context. Each
            // change to a WishListViewModel replaces four commands with ones tied to that
            // instance, and any other context leaves them unchanged.
            CollectionView.BindingContextChanged += (s, e) =>
            {
                if (CollectionView.BindingContext is WishListViewModel vm)
                {
                    GetItemCommand = new Command<Item>(async (item) => await vm.GetItemAsync(item));
                    CommitItemCommand = new Command<VisitItem>(async (item) => 
                        {
                            vm.CommitItemCommand.Execute(item);

                            await Launcher.OpenAsync(new Uri($"geo://{item.Location.Latitude},{item.Location.Longitude}?q={item.Location.Latitude},{item.Location.Longitude}({item.Name})"));
                        });
                    RemoveCommitedItemCommand = new Command<VisitItem>(async (item) =>
                        {
                            // The removal runs only when the user confirms the dialog; declining
                            // leaves the item in place.
                            if (await UserDialogs.ConfirmInformationalMessageAsync(AppResources.IntentToRemoveTheChosenItemMessage).ConfigureAwait(false))
                                vm.RemoveCommitedItemCommand.Execute(item);
                        });
                    // This command takes no parameter, so the view model's command is executed
                    // with null.
                    RemoveUncommitedItemCommand = new Command(async () => 
                        {
                            if (await UserDialogs.ConfirmInformationalMessageAsync(AppResources.IntentToRemoveTheChosenItemMessage).ConfigureAwait(false))
                                vm.RemoveUncommitedItemCommand.Execute(null);
                        });
                }
            };
        }

        /// <summary>
        /// Losing focus on the name entry ends searching on the page's own binding context, which
        /// the cast requires to be a ProductsPageViewModel.
        /// </summary>
        void ItemNameEntry_Unfocused(object sender, FocusEventArgs e) => ((ProductsPageViewModel)BindingContext).IsSearching = false;

        void NonBorderedEntry_SizeChanged(object sender, EventArgs e)
        {
            // A size change forces the collection to lay out again only while it has no items
            // source; once a source is set, nothing happens.
            if (CollectionView.ItemsSource is null)
                CollectionView.ForceLayout();
        }
    }
}
