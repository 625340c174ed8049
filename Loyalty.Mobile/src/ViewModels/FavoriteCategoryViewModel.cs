/*
 * Holds one selectable category and tracks its IsChoosen flag against the last value accepted as
 * committed. IsCorrected is true while the two differ. CommitChanges accepts the current value as
 * committed, and RollbackChanges restores the committed one.
 */
using System;
using Autofac.Features.OwnedInstances;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Refractored.XamForms.PullToRefresh;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class FavoriteCategoryViewModel : BindableBaseViewModel
    {
        private bool _isChoosen;

        private bool _serverCommitedChoosenValue;

        public virtual long ID { get; set; }

        public virtual string Name { get; set; }

        public virtual string Description { get; set; }

        public virtual bool IsChoosen
        {

            get => _isChoosen;

            set
            {
                // This is computed against the committed value before SetProperty runs, so
                // toggling twice brings it back to false. It has a private setter and raises no
                // change notification of its own.
                IsCorrected = value != _serverCommitedChoosenValue;

                SetProperty(ref _isChoosen, value);
            }
        }

        public virtual DateTime DateFrom { get; set; }

        public virtual DateTime DateTo { get; set; }

        public virtual bool IsCorrected { get; private set; }

        public virtual bool IsEnabled { get; set; }

        public void CommitChanges()
        {
            IsCorrected = false;
            _serverCommitedChoosenValue = IsChoosen;
        }

        public void RollbackChanges()
        {
            IsCorrected = false;
            IsChoosen = _serverCommitedChoosenValue;
        }
    }
}
