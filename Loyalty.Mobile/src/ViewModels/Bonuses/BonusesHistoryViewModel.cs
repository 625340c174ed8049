/*
 * Fills Items with one consumer's bonus history in two passes, first from local storage and then
 * from the remote server. Local results are shown as soon as they arrive. Server results are then
 * merged by Id: unseen items are appended, and local items whose recomputed hash differs from the
 * server's are replaced in place. LoadNextPartInternal pages further server results onto the end,
 * using SearchQuery.Skip and Take. InitializeInner sets Skip back to zero before and after it
 * runs, so paging always restarts after the first page.
 */
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using RENSADEX.DataLib.Models;
using RENSADEX.DataLib.Querry;
using RENSADEX.Mobile.Enums;
using RENSADEX.Mobile.ViewModels;
using RENSADEX.Mobile.ViewModels.Buys;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class BonusesHistoryViewModel : SearchableViewModel_2
    {
        /// <summary>
        /// Consumer code passed to every GetBonusesHistory call this view model makes.
        /// </summary>
        private ConsumerCode code;

        public BonusesHistoryViewModel(DataViewType type, ConsumerCode consumerCode) : base(type, new BuysHistoryQuery())
        {
            this.code = consumerCode;
        }

        /// <summary>
        /// Builds a new empty list on each access, so no property names are offered for text
        /// search.
        /// </summary>
        protected override IEnumerable<string> SearchProperties => new List<string>();

        protected override async Task InitializeInner()
        {
            this.Items.Clear();
            IDataProviderService dataProvider = App.ApplicationService.GetInterface<IDataProviderService>();

            try
            {
                this.HasNoItems = false;
                this.IsDataLoading = true;
                this.SearchQuery.Skip = 0;

                 // The local read comes first so the list is filled before the slower remote call
                 // returns.
                 var localItems = await dataProvider.GetBonusesHistory(this.code, this.SearchQuery, RefreshDataType.LocalOnly);

                App.DoInUIThread(() =>
                {
                    // This value is provisional and is overwritten from the server result below.
                    this.HasNoItems = localItems.Data.Count == 0;
                    this.Items.AddRange(localItems.Data);
                });

                var remoteItems = await dataProvider.GetBonusesHistory(this.code, this.SearchQuery, RefreshDataType.RemoteOnly);

                App.DoInUIThread(() =>
                {
                    this.RecordsCount = remoteItems.RecordsFound;
                    this.HasNoItems = remoteItems.Data.Count == 0;
                    
                    foreach (var serverData in remoteItems.Data)
                    {
                        // Items are matched by Id, so a server item with an Id not seen locally is
                        // simply appended.
                        var local = this.Items.FirstOrDefault(t => t.Id == serverData.Id);

                        if (local == null )
                        {
                            this.Items.Add(serverData);
                            continue;
                        }

                        // The local hash is refreshed before the comparison so it reflects the
                        // item's current contents.
                        local.SetModifiedDateUTCAndHash();
                        
                        if (local.Hash != serverData.Hash)
                        {
                            // Replacing at the same index keeps list order. With local A, B and
                            // server B (changed) and C, B is swapped at index 1 and C is appended.
                            // Local items missing from the server stay.
                            var localItemIndex = this.Items.IndexOf(local);
                            this.Items[localItemIndex] = serverData;
                        }
                    }
                });

            }
            catch (ApiException e)
            {
                await base.DisplayAlert(Resx.AppTitles.error, e.Message);
            }
            finally
            {
                this.IsDataLoading = false;
                this.IsBusy = false;
                // Resetting Skip here means the first LoadNextPartInternal call requests the
                // second page.
                this.SearchQuery.Skip = 0;
            }
        }

        protected override async Task LoadNextPartInternal()
        {
            this.IsDataLoading = true;

            IDataProviderService dataProvider = App.ApplicationService.GetInterface<IDataProviderService>();
            // Skip advances by one page before the request; a failed API request steps it back.
            this.SearchQuery.Skip += this.SearchQuery.Take;

            try
            {
                var items = await dataProvider.GetBonusesHistory(this.code, this.SearchQuery, RefreshDataType.RemoteOnly);
                // Only an empty page marks the end, so a short final page still triggers one more
                // request.
                this.SearchQuery.WasAllDataLoaded = items.Data.Count == 0;

                this.Items.AddRange(items.Data);
            }
            catch (ApiException e)
            {
                this.SearchQuery.Skip -= this.SearchQuery.Take;
                await base.DisplayAlert(Resx.AppTitles.error, e.Message);
            }

            // Reached after a successful load or after an ApiException has been handled.
            this.IsDataLoading = false;
        }

        /// <summary>
        /// Only the setting is stored; Items is not reloaded here.
        /// </summary>
        protected override void ChangedDateSorting(SortDateBy newSortDateBy)
        {
            this.SortDateBy = newSortDateBy;
        }

        protected override void ChangedSorting(SortBy newSortBy)
        {
            this.SortBy = newSortBy;
        }
    }
}
