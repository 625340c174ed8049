/*
 * Holds one month's group of history transactions and the flags the list binds to: count, loading,
 * splash and touched state. SetTransactions replaces the content and AddTransactions appends to
 * it, and both mark the group as touched. TrySetIsLoading and TryUnsetIsLoadingAsync work as a
 * pair through a shared completion source. IsLoading is cleared only after a 50 ms quiet period,
 * and a new load request inside that window cancels the clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Extensions;
using System.Linq;
using System.Runtime.CompilerServices;
using Loyalty.Mobile.Providers;

namespace Loyalty.Mobile.ViewModels.BuysHistoryViewModels
{
	public class BuysHistoryItemViewModel : BindableBaseViewModel
	{
		//----------  F I E L D S  ----------
		private TaskCompletionSource<bool> _unsetIsLoadingTaskSource;
		private int _count;
		private bool _isLoading;
		private bool _isLoadingBackgroundVisible;
		private bool _isForcedLoading;
		private bool _isSplashVisible;
		private string _splashHeader;
		private string _splashDescription;
		private bool _isTouched;

		//----------  P R O P E R T I E S  ----------
		public virtual DateTime DateTime { get; }
		public virtual ObservableCollection<ITransactionItem> Transactions { get; } = new ObservableCollection<ITransactionItem>();
		public virtual int Count
		{
			get => _count; 

			private set => SetProperty(ref _count, value);
		}
		public virtual bool IsLoading
		{
			get => _isLoading;

			private set
			{
				SetProperty(ref _isLoading, value);

				// This is recomputed on every assignment, even when IsLoading itself does not
				// change. It is true only while the group holds no transactions.
				IsLoadingBackgroundVisible = Count == 0;
			}
		}
		public virtual bool IsLoadingBackgroundVisible
		{
			get => _isLoadingBackgroundVisible;

			protected set => SetProperty(ref _isLoadingBackgroundVisible, value);
		}
		public virtual bool IsForcedLoading
		{
			get => _isForcedLoading;

			set => SetProperty(ref _isForcedLoading, value);
		}
		public virtual bool IsSplashVisible
		{
			get => _isSplashVisible;

			set => SetProperty(ref _isSplashVisible, value);
		}
		public virtual string SplashHeader 
		{ 
			get => _splashHeader; 

			set => SetProperty(ref _splashHeader, value); 
		}
		public virtual string SplashDescription 
		{ 
			get => _splashDescription; 

			set => SetProperty(ref _splashDescription, value); 
		}
		public ICustomerProvider CustomerProvider { get; }
		public virtual bool IsTouched
		{
			get => _isTouched;

			set => SetProperty(ref _isTouched, value);
		}

		//----------  C O N S T R U C T O R S  ----------
		public BuysHistoryItemViewModel
		(
			ICustomerProvider customerProvider,
			DateTime dateTime
		)
		{
			CustomerProvider = customerProvider;
			DateTime = dateTime.ToTheBeginingOfTheMonth();
			SplashHeader = AppResources.BuySplashHeader;

			SplashDescription = AppResources.BuySplashDescription;
		}

		//----------  F U N C T I O N S  ----------
		public void SetTransactions(IEnumerable<ITransactionItem> transactions, bool checkSplashVisibility)
		{
			// A List argument is used directly without copying. Any other sequence is materialised
			// once.
			var list = transactions as List<ITransactionItem> ?? transactions.ToList();
			// While the splash is shown, an empty result changes nothing, so the splash stays up
			// and IsTouched is not set.
			if (IsSplashVisible && !list.Any())
			{
				return;
			}
			Transactions.Clear();
			// Count is reset to 0 first, so a change notification is raised even when the new
			// count equals the old non-zero one.
			Count = 0;
			Count = list.Count;
			if (checkSplashVisibility)
			{
				// When the caller passes false, the splash flag keeps its previous value.
				IsSplashVisible = _count == 0;
			}
			list.ForEach(Transactions.Add);
			IsTouched = true;
		}
		public virtual void AddTransactions(IEnumerable<ITransactionItem> transactions)
		{
			var list = transactions as List<ITransactionItem> ?? transactions.ToList();
			Count += list.Count;
			// Appending always re-evaluates the splash. For example, a count of 0 plus an empty
			// batch keeps it visible.
			IsSplashVisible = _count ==0;
			list.ForEach(Transactions.Add);
			IsTouched = true;
		}
		public virtual void TrySetIsLoading()
		{
			if (!(_unsetIsLoadingTaskSource is null)
				&& !_unsetIsLoadingTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
			{
				// A pending unset is cancelled with false. IsLoading is still true from the
				// earlier load, so it is not set again.
				_unsetIsLoadingTaskSource.TrySetResult(false);
				return;
			}
			IsLoading = true;
		}
		public virtual async Task TryUnsetIsLoadingAsync()
        {
			if (!(_unsetIsLoadingTaskSource is null)
				&& !_unsetIsLoadingTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
			{
				_unsetIsLoadingTaskSource.TrySetResult(false);
			}
			// Each call replaces the shared source after cancelling any pending one. The earlier
			// awaiter then gets false and returns without touching IsLoading.
			_unsetIsLoadingTaskSource = new TaskCompletionSource<bool>();
			Task.Run(async () =>
			{
				// After 50 ms the background task completes the source with true, unless a later
				// call has already completed it.
				await Task.Delay(50);
				_unsetIsLoadingTaskSource.TrySetResult(true);
			}).SuppressWarning();
			// True means no newer load or unset request arrived within the 50 ms window.
			if (!await _unsetIsLoadingTaskSource.Task)
			{
				return;
			}
			IsLoading = false;
		}
	}
}
