/*
 * Builds, once per builder, the list of info-page view models resolved from the injected Autofac
 * scope.
 */
using System.Collections.Generic;
using Autofac;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Agreements;

namespace Loyalty.Mobile.ViewModels.Builders
{
    public class InfoPropertiesBuilder
    {
        protected ILifetimeScope _resolvingScope;

        protected IEnumerable<BindableBaseViewModel> _properties;

        public InfoPropertiesBuilder(ILifetimeScope resolvingScope)
        {
            _resolvingScope = resolvingScope;
        }

        /// <summary>
        /// The first call resolves the four view models in this order and caches the list in
        /// _properties. Later calls return that same list, so each entry is resolved once per
        /// builder instance.
        /// </summary>
        public virtual IEnumerable<BindableBaseViewModel> GetProperties()
            => _properties ??
            (_properties = new List<BindableBaseViewModel>
            {
                _resolvingScope.Resolve<ConfidentialPolicyViewModel>(),
                _resolvingScope.Resolve<LicenseViewModel>(),
                _resolvingScope.Resolve<TermsOfUseViewModel>(),
                _resolvingScope.Resolve<ApplicationVersionViewModel>()
            });
    }
}
