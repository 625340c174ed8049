/*
 * Bridges Xamarin.Forms DependencyService into Autofac. Each registration is a lambda that asks
 * DependencyService for the platform implementation only when the service is resolved. Most use
 * SingleInstance, so that lookup runs at most once per registration. IImageSizeService and
 * IMetricaService keep the default per-dependency lifetime, and so call DependencyService.Get on
 * every resolve.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.Infrastructure.Autofac
{
    public class DependencyServiceModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.Register(c => DependencyService.Get<IBuildInfoService>()).As<IBuildInfoService>().SingleInstance();
            builder.Register(c => DependencyService.Get<ICustomerProvider>()).As<ICustomerProvider>().SingleInstance();
            builder.Register(c => DependencyService.Get<IApplicationService>()).As<IApplicationService>().SingleInstance();
            builder.Register(c => DependencyService.Get<IOrientationService>()).As<IOrientationService>().SingleInstance();
            // IPdfCodeService and IQrCodeService are registered here under their own interfaces
            // and again as IBarcodeService below. These are separate Autofac registrations, each
            // with its own singleton slot, so each one makes its own DependencyService.Get call.
            builder.Register(c => DependencyService.Get<IPdfCodeService>()).As<IPdfCodeService>().SingleInstance();
            builder.Register(c => DependencyService.Get<IQrCodeService>()).As<IQrCodeService>().SingleInstance();
            builder.Register(c => DependencyService.Get<IDbService>()).As<IDbService>().SingleInstance();
            // Four registrations share IBarcodeService; a single resolve returns the last one
            // (QR), and IEnumerable of IBarcodeService returns all four.
            builder.Register(c => DependencyService.Get<IEan13CodeService>()).As<IBarcodeService>().SingleInstance();
            builder.Register(c => DependencyService.Get<ICode128CodeService>()).As<IBarcodeService>().SingleInstance();
            builder.Register(c => DependencyService.Get<IPdfCodeService>()).As<IBarcodeService>().SingleInstance();
            builder.Register(c => DependencyService.Get<IQrCodeService>()).As<IBarcodeService>().SingleInstance();
            builder.Register(c => DependencyService.Get<IFcmTokenService>()).As<IFcmTokenService>().SingleInstance();
            builder.Register(c => DependencyService.Get<IDataShareService>()).As<IDataShareService>().SingleInstance();
            builder.Register(c => DependencyService.Get<ILatestVersionService>()).As<ILatestVersionService>().SingleInstance();
            // No SingleInstance on this one or the next, so a fresh DependencyService lookup
            // happens on each resolve.
            builder.Register(c => DependencyService.Get<IImageSizeService>()).As<IImageSizeService>();
            builder.Register(c => DependencyService.Get<IMetricaService>()).As<IMetricaService>();
        }
    }
}
