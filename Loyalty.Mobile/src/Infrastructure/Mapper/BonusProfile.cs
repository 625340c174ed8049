/*
 * Configures AutoMapper to build bonus view models from transaction DTOs and burning-bonus DTOs.
 * For each BonusDTO, the transaction type picks the concrete view model. Bonuses that share a
 * cheque ID are linked to one ChequeViewModel, kept in the mapping context's Items dictionary for
 * the length of a single Map call. The injected IndicatorViewModel is read when mapping runs: it
 * supplies the bonus accuracy for amount strings, and the bonus rate and currency sign for new
 * cheque models.
 */
using System;
using AutoMapper;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Bonuses;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class BonusProfile : Profile
    {
        public BonusProfile(IChequeViewModelFactory chequeViewModelFactory, IndicatorViewModel indicatorViewModel)
        {
            // Types outside the seven listed arms fall through to NotImplementedBonusViewModel.
            // IsTimeRestricted is true for any RTM transaction, even one without a ValidDateTime.
            CreateMap<BonusDTO, BonusViewModel>()
                .ConstructUsing((dto, context) =>
                {
                    // ---------------------------------
                    // Уточнить модель по типу транзакции.
                    BonusViewModel bonusViewModel = dto.Type switch
                    {
                        TransactionType.SALE_CHEQUE_INC => (BonusViewModel) new BuyAccrualBonusViewModel(),
                        TransactionType.SALE_CHEQUE_DEC => new BuyWriteOffBonusViewModel(),
                        TransactionType.RETURN_CHEQUE_INC => new ReturnAccrualBonusViewModel(),
                        TransactionType.RETURN_CHEQUE_DEC => new ReturnWriteOffBonusViewModel(),
                        TransactionType.DEC => new SystemWriteOffBonusViewModel(),
                        TransactionType.INC => new SystemAccrualBonusViewModel(),
                        TransactionType.RTM => new BurnedBonusViewModel(),
                        _ => new NotImplementedBonusViewModel()
                    };
                    // ---------------------------------

                    // ---------------------------------
                    // Добавить или найти существующую родительскую модель чека для данной модели.
                    if (dto.ChequeID.HasValue)
                    {
                        // A cheque model is created only when the context holds no ChequeViewModel
                        // under this ID's string. For example, if two bonuses with cheque ID 42
                        // are mapped in one call, the first creates the model and the second
                        // reuses it.
                        if (!(context.Items.TryGetValue(dto.ChequeID.Value.ToString(), out var chequeViewModel) &&
                              chequeViewModel is ChequeViewModel it))
                        {
                            ChequeViewModel t = bonusViewModel.SetChequeViewModel(indicatorViewModel.BonusRate, indicatorViewModel.CurrencySign, dto.ChequeID, context.Mapper, chequeViewModelFactory);
                            if (t != null)
                            {
                                // The model is stored so that later bonuses of the same cheque in
                                // this Map call find it. A null result is not stored, so the next
                                // bonus with that ID tries to create one again.
                                context.Items.Add(dto.ChequeID.Value.ToString(), t);
                            }
                        }
                        else
                        {
                            bonusViewModel.ChequeViewModel = it;
                        }
                    }
                    // ---------------------------------
                    return bonusViewModel;
                })
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.GetHashCode()))
                .ForMember(dest => dest.ChequeId, opt => opt.MapFrom(src => src.ChequeID))
                .ForMember(dest => dest.Bonuses,
                    opt => opt.MapFrom(src =>
                        src.Bonus.GetAccurateBonusesStringValue(indicatorViewModel.BonusAccuracy)))
                .ForMember(dest => dest.Date, opt => opt.MapFrom(src => src.DateTime))
                .ForMember(dest => dest.ValidationDate, opt => opt.MapFrom(src => src.DelayDateTime))
                .ForMember(dest => dest.IsTimeRestricted,
                    opt => opt.MapFrom(src => src.ValidDateTime.HasValue || src.Type.Equals(TransactionType.RTM)))
                .ForMember(dest => dest.IsDelayed, opt => opt.MapFrom(src => src.DelayDateTime.HasValue));


            // The Id adds the hash code of the date to the hash code of the absolute bonus. So an
            // accrual and a write-off of equal size at the same moment get the same Id. The sum
            // wraps in the default unchecked context.
            CreateMap<BurningBonusDTO, BurnedBonusViewModel>()
                .ForMember(dest => dest.Id,
                    opt => opt.MapFrom(src => src.DateTime.GetHashCode() + Math.Abs(src.Bonus).GetHashCode()))
                .ForMember(dest => dest.Date, opt => opt.MapFrom(src => src.DateTime))
                .ForMember(dest => dest.Bonuses,
                    opt => opt.MapFrom(src =>
                        src.Bonus.GetAccurateBonusesStringValue(indicatorViewModel.BonusAccuracy)));
        }
    }
}
