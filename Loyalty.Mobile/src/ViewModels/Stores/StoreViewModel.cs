/*
 * Store entry that adds its property rows, a permanence flag and a bindable separator flag, which
 * starts visible, to the store info view model.
 */
using System.Collections.ObjectModel;
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels.Stores
{
	public class StoreViewModel : StoreInfoViewModel, IPermanent
	{
		private bool _isSeparatorVisible = true;
		
		public ObservableCollection<StorePropertyViewModel> Properties { get; }
		public bool IsPermanent { get; set; }

		public virtual bool IsSeparatorVisible
		{
			get => _isSeparatorVisible;
			set => SetProperty(ref _isSeparatorVisible, value);
		}

		/// <summary>
		/// Indication whether <see cref="StoreViewModel"/> has data
		/// which was remotely updated.
		/// </summary>
		public bool HasRemotelyUpdated { get; set; }

		public StoreViewModel()
		{
			// Properties has no setter, so the collection is created once here and changed in
			// place.
			Properties = new ObservableCollection<StorePropertyViewModel>();
		}
	}
}
