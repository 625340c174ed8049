/*
 * Keeps a list of locality choices tied to a parent enum property. Whenever the parent's selected
 * value changes, the list is cleared, a loading indicator is raised and a remote fetch keyed by
 * the parent value's Id is started. GetResultFunc supplies that fetch, and OnSuccess and
 * OnException handle its outcome. On success the choices are replaced only by a non-empty result,
 * OnResultReceived is raised, and a single remaining choice is auto-selected. InitMainProperty
 * must run before any fetch, because the fetch reads the parent's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class LocalityUpdateableEnumPropertyViewModel : UpdateableEnumPropertyViewModel<IEnumerable<PropertyValueViewModel>>
    {
        private EnumPropertyViewModel _mainProperty;

        private LocalityUpdateService _localityUpdateService;
        private IViewNavigation _viewNavigation;

        public string Placeholder { get; set; }

        public LocalityUpdateableEnumPropertyViewModel(IViewNavigation viewNavigation, LocalityUpdateService localityUpdateService)
        {
            _localityUpdateService = localityUpdateService;
            _viewNavigation = viewNavigation;

            Placeholder = (AppResources.LocalityPlaceholder);
        }

        /// <summary>
        /// Unsubscribes from the previous parent first so a replaced parent no longer triggers
        /// fetches. Passing null throws at the subscription line.
        /// </summary>
        public virtual void InitMainProperty(EnumPropertyViewModel mainProperty)
        {
            if (_mainProperty != null)
            {
                _mainProperty.ValueChanged -= MainProperty_ValueChanged;
            }

            _mainProperty = mainProperty;

            _mainProperty.ValueChanged += MainProperty_ValueChanged;
        }

        /// <summary>
        /// Returns early when the parent has no selected Id, so clearing the parent never fetches.
        /// Otherwise the selection and list are reset before the fetch, so localities of the
        /// previous parent are not shown meanwhile.
        /// </summary>
        private async void MainProperty_ValueChanged(object sender, EventArgs e)
        {
            if (_mainProperty?.EnumValue?.Id is null)
            {
                return;
            }

            EnumValue = null;
            Values = Enumerable.Empty<PropertyValueViewModel>();
            IsUpdating = true; //in order to display preloader
            await Update();
        }

        protected override Func<Task<IEnumerable<PropertyValueViewModel>>> GetResultFunc(System.Threading.CancellationToken token)
        {
            // The Id is read from the parent when the delegate runs, not when it is built.
            return () => _localityUpdateService.GetRemotlyAsync<PropertyValueViewModel>(_mainProperty.EnumValue.Id);
        }

        protected override void OnSuccess(IEnumerable<PropertyValueViewModel> localities)
        {
            // A null or empty result leaves Values as it was (empty after a parent change), but
            // listeners still receive the raw result below.
            if (localities != null && localities.Any())
            {
                Values = localities;
            }

            IsUpdating = false;
            OnResultReceived.Invoke(this, new LocalitiesReceivedEventArgs { Localities = localities });

            // Counts the current list, not the result; with exactly one locality it is selected
            // without user input.
            if (Values.Count() == 1)
            {
                SetValue(Values.First());
            }
        }

        protected override void OnException(Exception exception)
        {
            // Cleared first so the indicator stops on every failure path, including the silent
            // one.
            IsUpdating = false;

            if (exception is OperationCanceledByUserException)
            {
                return;
            }

            // LoyaltyException messages are shown as-is; any other failure gets a generic locality
            // receive error.
            if (exception is LoyaltyException e)
            {
                _viewNavigation.DisplayAlert(AppResources.Warning, e.Message, AppResources.Ok);
                return;
            }

            _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.DataReceiveError + ": " + AppResources.Locality, AppResources.Ok);
        }

        public override void ApplyAssignedValue()
        {
            // Commits the current selection as the assigned value before the base class finishes
            // applying.
            _assignedValue = EnumValue;
            base.ApplyAssignedValue();
        }

        public virtual event EventHandler<LocalitiesReceivedEventArgs> OnResultReceived;
    }
}
