/*
 * Turns the loyalty status fetched from the product service into bindable counters and section
 * visibility flags for the loyalty card screen. Nothing is fetched at construction; the data is
 * loaded only when InitializeCommand executes. A status code above 1 gets a minimum-sum target and
 * the amount still to spend. Codes 3 to 5 also get the number of units still to buy. Each code
 * from 2 to 5 chooses its income figure and which sections show. Each counter is stored and read
 * through the base class's GetProperty and SetProperty.
 */
using Business.Services.Interfaces;
using Loyalty.Mobile.ViewModels.Abstract;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class LoyaltyCardViewModel : BaseViewModel
    {
        /// <summary>
        /// Injected service, queried each time InitializeCommand runs.
        /// </summary>
        public IProductService _productService;
        public LoyaltyCardViewModel(IProductService productService)
        {
            _productService = productService;
            Title = "Карта лояльности";

            // The async lambda is passed to Command as a plain action, so executing the command
            // returns before GetStatusAsync completes.
            InitializeCommand = new Command(
                async () =>
                {
                    Product = await _productService.GetStatusAsync();

                    // On a null result nothing is assigned, so every bound value keeps what it
                    // held before.
                    if (Product != null)
                    {
                        StatusCode = Product.StatusInfo.Id;
                        ExpirationDate = Product.StatusInfo.ExpirationDate;

                        // Missing sum and quantity count as zero, so both counters hold a value
                        // after this point even though their types are nullable.
                        CurrentSumCount = (decimal)(Product.StatusInfo.CurrentSum ?? 0);
                        CurrentQuantityCount = Product.StatusInfo.CurrentQuantity ?? 0;

                        QuantityForNextProductCount = Product.Info.StatusQuantityPerOneProduct;

                        // Only codes above 1 have a minimum sum; otherwise both sum counters are
                        // zeroed and no status branch runs.
                        if (StatusCode > 1)
                        {
                            MinSumCount = Product.StatusInfo.MinSum ?? 0;

                            // Shortfall to the minimum, floored at zero: current 700 and minimum
                            // 1000 give BuySumCount 300, while current 1200 gives 0.
                            if ((CurrentSumCount ?? 0) < MinSumCount)
                            {
                                BuySumCount = MinSumCount - (CurrentSumCount ?? 0);
                            }
                            else
                            {
                                BuySumCount = 0;
                            }

                            // Codes outside 2 to 5 change nothing here. Code 2 never assigns
                            // BuyQuantityCount, so it keeps its earlier value.
                            switch (StatusCode)
                            {
                                case 2:
                                    IncomeSumCount = Product.Info.Status1IncomePerOneRubles ?? 0;
                                    IsVisibleQuantityCount = false;
                                    IsVisibleIncomeCount = false;
                                    IsVisiblePurposeCount = false;
                                    break;
                                case 3:
                                    IncomeSumCount = Product.Info.Status2IncomePerOneRubles ?? 0;
                                    IsVisibleQuantityCount = true;
                                    IsVisibleIncomeCount = false;
                                    IsVisiblePurposeCount = false;

                                    // Units still needed to reach the per-product threshold,
                                    // floored at zero: a threshold of 10 with 4 bought gives 6.
                                    if (CurrentQuantityCount < Product.Info.StatusQuantityPerOneProduct)
                                    {
                                        BuyQuantityCount = Product.Info.StatusQuantityPerOneProduct - (CurrentQuantityCount ?? 0);
                                    }
                                    else
                                    {
                                        BuyQuantityCount = 0;
                                    }
                                    break;
                                case 4:
                                    // Codes 4 and 5 fill IncomeCount instead of IncomeSumCount,
                                    // which then keeps whatever value it had before.
                                    IncomeCount = Product.Info.Status3IncomeDiscountPerOneRubles;
                                    IsVisibleQuantityCount = true;
                                    IsVisibleIncomeCount = true;
                                    IsVisiblePurposeCount = false;

                                    if (CurrentQuantityCount < Product.Info.StatusQuantityPerOneProduct)
                                    {
                                        BuyQuantityCount = Product.Info.StatusQuantityPerOneProduct - (CurrentQuantityCount ?? 0);
                                    }
                                    else
                                    {
                                        BuyQuantityCount = 0;
                                    }
                                    break;
                                // The purpose section starts visible and is hidden again while
                                // units are still missing, so it shows only once the threshold is
                                // reached.
                                case 5:
                                    IsVisibleQuantityCount = true;
                                    IsVisibleIncomeCount = true;
                                    IsVisiblePurposeCount = true;
                                    if (CurrentQuantityCount < Product.Info.StatusQuantityPerOneProduct)
                                    {
                                        BuyQuantityCount = Product.Info.StatusQuantityPerOneProduct - (CurrentQuantityCount ?? 0);
                                        IsVisiblePurposeCount = false;
                                    }
                                    else
                                    {
                                        BuyQuantityCount = 0;
                                    }

                                    IncomeCount = Product.Info.Status4IncomeDiscountPerOneRubles;
                                    break;
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            MinSumCount = 0;
                            BuySumCount = 0;
                        }
                    }
                });
        }

        /// <summary>
        /// Nullable in type, but the command always stores a number here.
        /// </summary>
        public decimal? CurrentSumCount
        {
            get { return GetProperty<decimal?>(); }
            set { SetProperty(value); }
        }

        public decimal MinSumCount
        {
            get { return GetProperty<decimal>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Amount still to spend to reach MinSumCount; zero once it is reached or when the status
        /// code is 1 or lower.
        /// </summary>
        public decimal BuySumCount
        {
            get { return GetProperty<decimal>(); }
            set { SetProperty(value); }
        }

        public int? CurrentQuantityCount
        {
            get { return GetProperty<int?>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Units still to buy before the next product; zero once the threshold is reached.
        /// </summary>
        public int BuyQuantityCount
        {
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Income per rouble for codes 2 and 3, taken from the matching status field, or zero when
        /// that field is missing.
        /// </summary>
        public decimal IncomeSumCount
        {
            get { return GetProperty<decimal>(); }
            set { SetProperty(value); }
        }

        public int QuantityForNextProductCount
        {
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Income discount figure for codes 4 and 5, copied straight from the status info without a
        /// null fallback.
        /// </summary>
        public decimal IncomeCount
        {
            get { return GetProperty<decimal>(); }
            set { SetProperty(value); }
        }
    }
}
