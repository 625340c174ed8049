/*
 * Registers AutoMapper maps that turn purchase-history DTOs (cheques, cheque lines, ratings,
 * discounts, reports) into view models. Both cheque maps pick a concrete view model by the
 * cheque's type. Each view model gets its services from the constructor arguments and the Autofac
 * scope, and its bonus rate, currency sign and bonus accuracy from the shared IndicatorViewModel.
 * Cheque-line mapping reads state from the per-call ResolutionContext.Items, so callers pass the
 * cheque id there and lines within one Map call share rating instances.
 */
using Autofac;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    /// <summary>
    /// AutoMapper profile whose maps close over the services injected into its constructor, so they
    /// hold these instances for the profile's lifetime.
    /// </summary>
    public class BuyProfile : AutoMapper.Profile
    {
        /// <summary>
        /// Builds all maps at construction. The lambdas read indicatorViewModel and call
        /// getMapperFunc() and resolvingScope.Resolve only when a DTO is actually mapped, so each
        /// cheque sees the indicator values current at that moment.
        /// </summary>
        public BuyProfile(Loyalty.Mobile.Providers.ICustomerProvider customerProvider,
            global::Autofac.ILifetimeScope resolvingScope,
            Loyalty.Mobile.ViewModels.Abstract.ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            Loyalty.Mobile.Views.Infrastructure.IViewNavigation viewNavigation,
            System.Func<AutoMapper.IMapper> getMapperFunc,
            Loyalty.Mobile.ViewModels.IndicatorViewModel indicatorViewModel)
        {
            // Id and Date come from differently named DTO members. The money members drop their
            // sign, so a Payment of -150 maps to PaidMoney 150.
            CreateMap<Loyalty.Mobile.Services.DTOs.ChequeDTO, Loyalty.Mobile.ViewModels.Buys.ChequeViewModel>()
                .ConstructUsing((Loyalty.Mobile.Services.DTOs.ChequeDTO dto, AutoMapper.ResolutionContext context) =>
                {
                    // Sale cheques become BuyViewModel, which alone also receives a
                    // ProductEvaluationViewModel. Return cheques become ReturnViewModel, and any
                    // other type falls back to NotImplementedChequeViewModel. IRemoteDataService
                    // is resolved anew for every mapped cheque.
                    return (dto.Type switch
                    {
                        Loyalty.Mobile.Enums.ChequeTypes.Sale => (Loyalty.Mobile.ViewModels.Buys.ChequeViewModel)
                            new Loyalty.Mobile.ViewModels.Buys.BuyViewModel(indicatorViewModel.BonusRate, indicatorViewModel.CurrencySign, customerProvider, resolvingScope.Resolve<Loyalty.Mobile.Services.Abstract.IRemoteDataService>(), getMapperFunc(), loyaltyCredentialsProvider, viewNavigation, resolvingScope.Resolve<Loyalty.Mobile.ViewModels.ProductEvaluationViewModel>()),
                        Loyalty.Mobile.Enums.ChequeTypes.Return => (Loyalty.Mobile.ViewModels.Buys.ChequeViewModel)
                            new Loyalty.Mobile.ViewModels.Buys.ReturnViewModel(indicatorViewModel.BonusRate, indicatorViewModel.CurrencySign, customerProvider, resolvingScope.Resolve<Loyalty.Mobile.Services.Abstract.IRemoteDataService>(), getMapperFunc(), loyaltyCredentialsProvider, viewNavigation),
                        _ => (Loyalty.Mobile.ViewModels.Buys.ChequeViewModel)
                            new Loyalty.Mobile.ViewModels.Buys.NotImplementedChequeViewModel(indicatorViewModel.BonusRate, indicatorViewModel.CurrencySign, customerProvider, resolvingScope.Resolve<Loyalty.Mobile.Services.Abstract.IRemoteDataService>(), getMapperFunc(), loyaltyCredentialsProvider, viewNavigation)
                    });
                })
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.ID))
                .ForMember(dst => dst.Date, opt => opt.MapFrom(src => src.DateTime))
                .ForMember(dst => dst.SubtractedBonus, opt => opt.MapFrom(
                    src => src.Type.Equals(Loyalty.Mobile.Enums.ChequeTypes.Sale) ?
                    src.Bonus.Pay.GetAccurateBonusesStringValue(indicatorViewModel.BonusAccuracy, true) :
                    src.Bonus.Dec.GetAccurateBonusesStringValue(indicatorViewModel.BonusAccuracy, true)))
                .ForMember(dst => dst.AccrualBonus, opt => opt.MapFrom(src => src.Bonus.Inc.GetAccurateBonusesStringValue(indicatorViewModel.BonusAccuracy, true)))
                .ForMember(dst => dst.Discount, opt => opt.MapFrom(src => System.Math.Abs(src.Discounts.Money)))
                .ForMember(dst => dst.PaymentGiftCard, opt => opt.MapFrom(src => System.Math.Abs(src.PaymentGiftCard)))
                .ForMember(dst => dst.PaidMoney, opt => opt.MapFrom(src => System.Math.Abs(src.Payment)));

            // Same type-based construction as the ChequeDTO map. Only Date and AccrualBonus are
            // configured explicitly; other members rely on AutoMapper's name matching.
            CreateMap<Loyalty.Mobile.Services.DTOs.ModernChequeRefDTO, Loyalty.Mobile.ViewModels.Buys.ChequeViewModel>()
                .ConstructUsing((Loyalty.Mobile.Services.DTOs.ModernChequeRefDTO dto, AutoMapper.ResolutionContext context) =>
                {
                    return (dto.Type switch
                    {
                        Loyalty.Mobile.Enums.ChequeTypes.Sale => (Loyalty.Mobile.ViewModels.Buys.ChequeViewModel)
                            new Loyalty.Mobile.ViewModels.Buys.BuyViewModel(indicatorViewModel.BonusRate, indicatorViewModel.CurrencySign, customerProvider, resolvingScope.Resolve<Loyalty.Mobile.Services.Abstract.IRemoteDataService>(), getMapperFunc(), loyaltyCredentialsProvider, viewNavigation, resolvingScope.Resolve<Loyalty.Mobile.ViewModels.ProductEvaluationViewModel>()),
                        Loyalty.Mobile.Enums.ChequeTypes.Return => (Loyalty.Mobile.ViewModels.Buys.ChequeViewModel)
                            new Loyalty.Mobile.ViewModels.Buys.ReturnViewModel(indicatorViewModel.BonusRate, indicatorViewModel.CurrencySign, customerProvider, resolvingScope.Resolve<Loyalty.Mobile.Services.Abstract.IRemoteDataService>(), getMapperFunc(), loyaltyCredentialsProvider, viewNavigation),
                        _ => (Loyalty.Mobile.ViewModels.Buys.ChequeViewModel)
                            new Loyalty.Mobile.ViewModels.Buys.NotImplementedChequeViewModel(indicatorViewModel.BonusRate, indicatorViewModel.CurrencySign, customerProvider, resolvingScope.Resolve<Loyalty.Mobile.Services.Abstract.IRemoteDataService>(), getMapperFunc(), loyaltyCredentialsProvider, viewNavigation)
                    });
                })
                .ForMember(dst => dst.Date, opt => opt.MapFrom(src => src.DateTime))
                .ForMember(dst => dst.AccrualBonus, opt => opt.MapFrom(src => src.AccrualBonus.GetAccurateBonusesStringValue(indicatorViewModel.BonusAccuracy, true)));

            // Each line gets ChequeId from the mapping call's Items and a RatingViewModel that is
            // reused per line id within that call.
            CreateMap<Loyalty.Mobile.Services.DTOs.ChequeLineDTO, Loyalty.Mobile.ViewModels.Buys.ChequeLineViewModel>()
                .ForMember(dst => dst.ChequeId, opt => opt.MapFrom((dto, vm, m, ctx) =>
                {
                    // The value must be a boxed long. Items["chequeid"] = 42L gives 42, but an int
                    // 42 fails the pattern and yields 0, as does a missing key.
                    if (ctx.Items.TryGetValue("chequeid", out var id) && id is long ln)
                        return ln;
                    return default(long);
                }))
                .ForMember(dst => dst.Rating, opt => opt.MapFrom((dto, vm, m, ctx) =>
                {
                    // The cache key combines the line id, e.g. "rating7". Two lines with Id 7 in
                    // one Map call therefore return the same RatingViewModel instance.
                    var key = $"rating{dto.Id}";
                    if (ctx.Items.TryGetValue(key, out var r) && r is Loyalty.Mobile.ViewModels.Buys.RatingViewModel existing)
                        return existing;
                    else
                    {
                        // Uses the RatingDTO to RatingViewModel map declared below, through the
                        // context's mapper, so it shares the same Items.
                        var rating = ctx.Mapper.Map<Loyalty.Mobile.ViewModels.Buys.RatingViewModel>(dto.Rating);
                        // Stores the new rating only when the key is absent, so later lines with
                        // the same id find it in the TryGetValue check above.
                        if (ctx.Items.ContainsKey(key) == false)
                            ctx.Items.Add(key, rating);
                        else if(ctx.Items[key] != null)
                            ctx.Items.Add(key, rating);
                        return rating;
                    }
                }));

            // Discounts and low-evaluation reasons map by member-name convention only.
            CreateMap<Loyalty.Mobile.Services.DTOs.ChequeDiscountDTO, Loyalty.Mobile.ViewModels.Buys.ChequeDiscountViewModel>();

            CreateMap<Loyalty.Mobile.Services.DTOs.LowEvaluationReasonDTO, Loyalty.Mobile.ViewModels.Buys.LowEvaluationReasonViewModel>();

            // Convention map that the Rating resolver above relies on.
            CreateMap<Loyalty.Mobile.Services.DTOs.RatingDTO, Loyalty.Mobile.ViewModels.Buys.RatingViewModel>();

            // ReportViewModel takes the currency sign in its constructor; its remaining members
            // map by name.
            CreateMap<Loyalty.Mobile.Services.DTOs.ReportDTO, Loyalty.Mobile.ViewModels.Buys.ReportViewModel>()
                .ConstructUsing(dto => new Loyalty.Mobile.ViewModels.Buys.ReportViewModel(indicatorViewModel.CurrencySign));
        }
    }
}
