/*
 * Maps price checker results to view models, with extra values taken from the mapping context
 * Items. An optional "currency" string is appended to each price, and a "code" string is copied
 * into Code, so callers must supply these in the Map call's options.
 */
using AutoMapper;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class PricecheckerProfile : Profile
    {
        public PricecheckerProfile()
        {
            CreateMap<PricecheckerResultDTO, PricecheckerResultViewModel>()
                .ForMember(dst => dst.OrdinaryPrice, opt => opt.MapFrom<string>((src, dest, memb, ctx) =>
                {
                    // Null or empty prices map to null, so a currency suffix never appears on its
                    // own.
                    if (string.IsNullOrEmpty(src.OrdinaryPrice))
                        return null;

                    // Currency is applied only if the item exists and is a string, e.g. "12.50"
                    // with "EUR" gives "12.50 EUR".
                    if (ctx.Items.TryGetValue("currency", out var currency) && currency is string strCurrency)
                        return $"{src.OrdinaryPrice} {strCurrency}";

                    return src.OrdinaryPrice;
                }))
                .ForMember(dst => dst.GiftPrice, opt => opt.MapFrom<string>((src, dest, memb, ctx) =>
                {
                    if (string.IsNullOrEmpty(src.GiftPrice))
                        return null;

                    if (ctx.Items.TryGetValue("currency", out var currency) && currency is string strCurrency)
                        return $"{src.GiftPrice} {strCurrency}";

                    return src.GiftPrice;
                }))
                .ForMember(dst => dst.Code, opt => opt.MapFrom<string>((src, dest, memb, ctx) =>
                {
                    // Code never comes from the source; without a string "code" item it is null.
                    if (ctx.Items.TryGetValue("code", out var code) && code is string strCode)
                        return strCode;

                    return null;
                }));
        }
    }
}
