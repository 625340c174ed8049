/*
 * Combines the points and gifts advertisement HTML into a single Updated event. A remote refresh
 * clears both completion flags and starts the two sub-services in parallel. The event of each
 * sub-service, or a failure of its call, sets that side's flag and calls TryRaiseUpdated. Only
 * when both flags are set is the stored points HTML, followed by the gifts HTML, published, so one
 * side alone never raises the event.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Services
{
    public class AdvertisementDataUpdateService
    {
        private PointUpdateService _pointUpdateService;
        private GiftsUpdateService _giftsUpdateService;

        public virtual event EventHandler<AdvertisementContentUpdatedEventArgs> Updated;

        private bool _hasPointsUpdated;
        private string _receivedPointsHtml;

        private bool _hasGiftsUpdated;
        private string _receivedGiftsHtml;

        public AdvertisementDataUpdateService(
            PointUpdateService pointUpdateService,
            GiftsUpdateService giftsUpdateService)
        {
            _pointUpdateService = pointUpdateService;
            // Both handlers stay attached for the object's lifetime, so content the sub-services
            // push at any time reaches this service.
            _pointUpdateService.PointsAreUpdated += PointUpdateService_PointsAreUpdated;

            _giftsUpdateService = giftsUpdateService;
            _giftsUpdateService.GiftsAreUpdated += GiftsUpdateService_GiftsAreUpdated;
        }

        public virtual Task UpdateRemotelyAsync()
        {
            // Both flags are cleared before the calls start, so the combined event waits for this
            // round's two results and not an earlier round's.
            _hasPointsUpdated = _hasGiftsUpdated = false;

            return
                Task.WhenAll(
                    new Func<Task>(() => _pointUpdateService.UpdateRemotelyAsync())
                        .WithTryAsync((Action)null, ex =>
                        {
                            // A failed points call still counts as answered, so the gifts content
                            // can still be published. Any points HTML kept from an earlier event
                            // is reused.
                            _hasPointsUpdated = true;
                            TryRaiseUpdated();
                        }),
                    new Func<Task>(() => _giftsUpdateService.UpdateRemotelyAsync())
                        .WithTryAsync((Action)null, ex =>
                        {
                            _hasGiftsUpdated = true;
                            TryRaiseUpdated();
                        }));
        }

        private void GiftsUpdateService_GiftsAreUpdated(object sender, EventArgs e)
        {
            _hasGiftsUpdated = true;

            if (e is GiftContentUpdatedEventArgs args)
                _receivedGiftsHtml = args.Content;

            TryRaiseUpdated();
        }

        private void PointUpdateService_PointsAreUpdated(object sender, EventArgs e)
        {
            _hasPointsUpdated = true;

            if (e is PointContentUpdatedEventArgs args)
                _receivedPointsHtml = args.Content;

            TryRaiseUpdated();
        }

        private void TryRaiseUpdated()
        {
            if (!_hasGiftsUpdated || !_hasPointsUpdated) 
                return;

            var sb = new StringBuilder();

            // Null or empty pieces are skipped. For example, points "<b>5</b>" with no gifts gives
            // Content "<b>5</b>", and with both empty Content is an empty string.
            if (!string.IsNullOrEmpty(_receivedPointsHtml))
                sb.Append(_receivedPointsHtml);

            if (!string.IsNullOrEmpty(_receivedGiftsHtml))
                sb.Append(_receivedGiftsHtml);

            Updated?.Invoke(this, new AdvertisementContentUpdatedEventArgs { Content = sb.ToString() });

        }
    }
}
