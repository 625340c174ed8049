/*
 * Store details for binding: identifiers, name, address, optional coordinates and a mode. Only
 * IsFavorite raises change notifications; the other auto-properties raise none themselves.
 */
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels.Stores
{
    public class StoreInfoViewModel : BindableBaseViewModel
    {
        public long? Id { get; set; }
        public string Uid { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public decimal? CoordX { get; set; }

        public decimal? CoordY { get; set; }

        private bool _isFavorite;
        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public StorePresetPropertyViewModel Mode { get; set; }

        /// <summary>
        /// Joins the lowercased name and address with a space, so "Main" and "Park St" give "main
        /// park st". A null Name or Address throws.
        /// </summary>
        public override string ToString()
        {
            return Name.ToLower() + " " + Address.ToLower();
        }
    }
}
