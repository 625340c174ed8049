namespace Loyalty.Mobile.ViewModels
{
	using Loyalty.Mobile.Providers;
	using Loyalty.Mobile.Resources;
	using Loyalty.Mobile.ViewModels.Abstract;
	using Loyalty.Mobile.ViewModels.Builders;
	using System.Collections.Generic;

	public class InfoViewModel : BindableBaseViewModel
	{
		#region Publics

		public IEnumerable<BindableBaseViewModel> Properties { get; set; }

		public ICustomerProvider CustomerProvider { get; }

		public bool IsCopyrightVisible { get; }

		public bool HasAuthorized { get; protected set; }

		public string Title { get; protected set; }

		public bool IsTitleVisible { get; protected set; }
		#endregion

		#region Ctors
		/// <summary>
		/// The properties are built once here, so a change in the builder's source is not reflected
		/// until a new instance is created. HasAuthorized is always set to true in this
		/// constructor.
		/// </summary>
		public InfoViewModel(
			ICustomerProvider customerProvider,
			InfoPropertiesBuilder builder)
		{
			Title = AppResources.Info;
			CustomerProvider = customerProvider;
			IsCopyrightVisible = customerProvider.IsCopyrightVisible;

			Properties = builder.GetProperties();
			HasAuthorized = true;
		}
		#endregion
	}
}
