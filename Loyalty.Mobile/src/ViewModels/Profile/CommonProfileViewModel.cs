/*
 * Shared base for profile screens that show a list of property view models, plus a button-type
 * property that enables a Continue command only while every editable property is valid.
 * CommonProfileViewModel owns the Properties collection the view binds to and replaces its
 * contents through InitProperties. It also passes a tapped date or enum property to the matching
 * chooser view model. ContinuePropertyViewModel listens to ValueChanged on the properties it is
 * given, rechecks their validity after each change and raises ContinueRequest when its command
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AutoMapper;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public abstract class CommonProfileViewModel : WebServiceViewModel
    {
        protected IMapper _mapper;
        protected IViewNavigation _viewNavigation;

        public CommonProfileViewModel(
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ISettings settings,
            ISettingsUpdateService settingsUpdateService,
            IViewNavigation viewNavigation,
            ICredentialsProvider connectionProvider,
            ChooseDateViewModel chooseDateViewModel,
            ChooseEnumViewModel chooseEnumViewModel
        ) : base(
            customerProvider,
            remoteDataService,
            settings,
            connectionProvider)
        {
            Properties = new ObservableCollection<PropertyViewModel>();

            // These picker bounds are fixed at construction and both are truncated to midnight:
            // built at 14:30 on day D, they span D minus 100 years at 00:00 through D at 00:00.
            // They don't advance if the view model lives past midnight.
            MinDateTime = DateTime.Now.AddYears(-100).Date;
            MaxDateTime = DateTime.Now.Date;

            _mapper = mapper;
            _viewNavigation = viewNavigation;
            Title = Resources.AppResources.Profile;
            CommandText = Resources.AppResources.Continue;
            ChooseDateViewModel = chooseDateViewModel;
            ChooseEnumViewModel = chooseEnumViewModel;
            StartChooseDateCommand = new Command(StartChooseDateCommandHandler);
            StartChooseEnumCommand = new Command(StartChooseEnumCommandHandler);

            IsBottomSafeAreaActive = false;
        }

        public ObservableCollection<PropertyViewModel> Properties { get; }

        public ChooseDateViewModel ChooseDateViewModel { get; set; }

        public ChooseEnumViewModel ChooseEnumViewModel { get; set; }

        public ICommand StartChooseDateCommand { get; }

        public ICommand StartChooseEnumCommand { get; }

        public bool IsBottomSafeAreaActive { get; protected set; }

        public DateTime MinDateTime { get; }

        public DateTime MaxDateTime { get; }

        public string Title { get; protected set; }

        private void StartChooseDateCommandHandler(object parameter)
        {
            // Parameters of any other type, including null, are ignored, so the chooser is only
            // initialized for a date property.
            if (!(parameter is DatePropertyViewModel datePropertyViewModel)) return;

            ChooseDateViewModel.Initialize(datePropertyViewModel);
        }

        private void StartChooseEnumCommandHandler(object parameter)
        {
            if (!(parameter is EnumPropertyViewModel viewModel)) return;

            ChooseEnumViewModel.Initialize(viewModel);
        }

        /// <summary>
        /// Replaces rather than appends: the collection is cleared first, then filled through the
        /// virtual AddProperties so subclasses can change what gets added.
        /// </summary>
        public void InitProperties(IEnumerable<PropertyViewModel> properties)
        {
            Properties.Clear();
            AddProperties(properties);
        }

        protected virtual void AddProperties(IEnumerable<PropertyViewModel> properties)
        {
            // Items are added one at a time, so the ObservableCollection raises one change
            // notification per property.
            properties.ForEach(Properties.Add);
        }
    }

    public class ContinuePropertyViewModel : PropertyViewModel
    {
        private IEnumerable<PropertyViewModel> mProperties;

        private bool mContinueCommandCanExecute;

        public ContinuePropertyViewModel(IEnumerable<PropertyViewModel> properties)
        {
            Type = PropertyTypes.Button;

            // ContinueCommand must exist before CheckCanExecute runs below, because the
            // ContinueCommandCanExecute setter casts it and calls ChangeCanExecute. Swapping the
            // order would throw a NullReferenceException.
            ContinueCommand = new Command
            (
                ContinueCommandHandler,
                _ => ContinueCommandCanExecute
            );

            // The sequence is materialized once, so validity is always read from the same
            // instances the handlers are attached to. A caller's List is reused as is.
            mProperties = properties as List<PropertyViewModel> ?? properties.ToList();

            CheckCanExecute();
            // The initial state is computed before subscribing; after that, every value change on
            // any property re-runs the check.
            mProperties.ForEach(x => x.ValueChanged += PropertyOnValueChanged);
        }

        public event EventHandler ContinueRequest;

        public bool ContinueCommandCanExecute
        {
            get => mContinueCommandCanExecute;
            set
            {
                SetProperty(ref mContinueCommandCanExecute, value);
                ((Command) ContinueCommand).ChangeCanExecute();
            }
        }

        public ICommand ContinueCommand { get; }

        private void PropertyOnValueChanged(object sender, EventArgs args)
        {
            CheckCanExecute();
        }

        /// <summary>
        /// The button holds no value of its own, so it always reports valid.
        /// </summary>
        protected override bool CheckValidation()
        {
            return true;
        }

        /// <summary>
        /// Nothing to assign, since the button carries no value.
        /// </summary>
        protected override void InitAssignedValue()
        {
        }

        private void ContinueCommandHandler(object parameter)
        {
            ContinueRequest?.Invoke(this, EventArgs.Empty);
        }

        private void CheckCanExecute()
        {
            // Read-only properties are skipped. With an empty list, or only read-only entries, All
            // returns true and Continue is enabled. With two editable properties where one is
            // invalid, the result is false until that one becomes valid.
            ContinueCommandCanExecute = mProperties
                .Where(x => !x.ReadOnly)
                .All(x => x.IsValid);

            ((Command) ContinueCommand).ChangeCanExecute();
        }

        public override void ApplyAssignedValue()
        {
        }
    }
}
