using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.CardActivities
{
	/// <summary>
	/// Offer of a virtual card whose visibility follows user preferences; it subscribes to
	/// preference updates until ResetViewModel detaches it.
	/// </summary>
	public class VirtualCardViewModel : ExecutableViewModel, IProperty, IPermanent
	{
		//----------  F I E L D S  ----------
		private IUserPreferencesUpdateService _userPreferencesUpdateService;
		private bool _isVisible;

		//----------  E V E N T S  ----------
		public virtual event EventHandler CardRequested;
		public virtual event EventHandler<VisibilityChangedEventArgs> VisibilityChanged;

		//----------  P R O P E R T I E S  ----------
		public virtual bool IsVisible
		{
			get => _isVisible;

			protected set
			{
				SetProperty(ref _isVisible, value);
				// Raised on every assignment, even when the value is unchanged, so listeners also
				// hear the initial state set in the constructor.
				VisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs
				{
					IsVisible = value
				});
			}
		}
		public bool IsPermanent { get; }
		public string Title { get; }
		public string Description { get; }

		//----------  C O N S T R U C T O R S  ----------
		public VirtualCardViewModel(IUserPreferencesUpdateService userPreferencesUpdateService)
		{
			_userPreferencesUpdateService = userPreferencesUpdateService;
			_userPreferencesUpdateService.Updated += UserPreferencesUpdateService_Updated;

			Title = AppResources.GetVirtualCard;

			UpdateIsVisible();
		}

		//----------  H A N D L E R S  ----------
		private void UserPreferencesUpdateService_Updated(object sender, UserPreferencesUpdatedEventArgs e) => UpdateIsVisible();

		//----------  F U N C T I O N S  ----------
		protected override Task CommandHandlerAsync(object parameter)
		{
			CardRequested?.Invoke(this, EventArgs.Empty);
			return Task.CompletedTask;
		}

		//----------  M E T H O D S  ----------
		private void UpdateIsVisible()
		{
			// When no preferences are loaded yet, the offer is shown by default.
			IsVisible = _userPreferencesUpdateService.UserPreferences?.VirtualCardBindingActivityEnabled ?? true;
		}
		public void ResetViewModel()
		{
			// Unsubscribing releases the handler reference held by the service; after this the
			// instance must not react to updates, and UpdateIsVisible would throw on the null
			// field.
			_userPreferencesUpdateService.Updated -= UserPreferencesUpdateService_Updated;
			_userPreferencesUpdateService = null;
		}
	}
}
