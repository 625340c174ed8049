/*
 * Drives a date picker: Initialize copies the bounds and a starting date from an IDateChoosable,
 * and the select command writes the chosen DateTime back to it. Initialize must run first, because
 * the handler uses the _choosable that the base initializer stores.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using System;

namespace Loyalty.Mobile.ViewModels
{
    public class ChooseDateViewModel : ChooseBaseViewModel.ChooseBaseViewModel<IDateChoosable, DateTime>
    {
        private DateTime? _minDate;
        private DateTime? _maxDate;
        private DateTime? _selectedDate;

        public DateTime? MinDate
        {
            get => _minDate;
            set => SetProperty(ref _minDate, value);
        }

        public DateTime? MaxDate
        {
            get => _maxDate;
            set => SetProperty(ref _maxDate, value);
        }

        public virtual DateTime? SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        protected override void SelectCommandHandler(object parameter)
        {
            // Null or non-DateTime parameters return early, so neither the value is set nor the
            // base handler runs.
            if (!(parameter is DateTime))
            {
                return;
            }

            var dateResult = (DateTime)parameter;
            _choosable.SetValue(dateResult);

            base.SelectCommandHandler(parameter);
        }

        public override void Initialize(IDateChoosable choosable)
        {
            base.Initialize(choosable);

            MinDate = choosable.MinDate;
            MaxDate = choosable.MaxDate;

            // Without a stored date, a MinDate of 1990-05-01 gives 2000-01-01, a MinDate of
            // 2005-03-01 gives 2005-03-01, and a null MinDate leaves the selection null; MaxDate
            // is not checked.
            var defaultTime = new DateTime(2000, 1, 1).Date;

            // Select stored date, default date or minimal available
            SelectedDate = choosable.DateValue != null ? choosable.DateValue :
                MinDate != null && defaultTime > MinDate.Value ? defaultTime : MinDate;
        }
    }
}
