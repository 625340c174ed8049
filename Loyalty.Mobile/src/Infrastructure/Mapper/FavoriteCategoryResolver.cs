/*
 * Builds the favorite-categories HTML page shown in a web view, with one heart image, title and
 * description per category, placed between the scale meta text and the script text loaded by the
 * base class.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;
using Loyalty.Mobile.Services.DTOs;
using System.Net;
using System.Text;
using Loyalty.Mobile.Extensions;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
	public class FavoriteCategoryResolver : JsCommandResolverBase, IValueResolver<FavoriteCategoriesDTO, FavoriteCategoryInfoViewModel, WebViewSource>
	{
		string _imagePath;

		public FavoriteCategoryResolver(string imagePath)
		{
			_imagePath = imagePath;
		}

		#region IValueResolver<FavoriteCategoriesDTO,FavoriteCategoryInfoViewModel,WebViewSource> implementation

		public WebViewSource Resolve(FavoriteCategoriesDTO source, FavoriteCategoryInfoViewModel destination, WebViewSource destMember, ResolutionContext context)
		{
			// When the destination has no ChangedDate, the block flag defaults to true.
			var changeValueBlock = destination.ChangedDate?.GetChangeBlocked(source.CurrentDate, source.ChangeDelay) ?? true;

			var sb = new StringBuilder();
			foreach (FavoriteCategoryDTO item in source.Categories)
			{
				// A selected category gets the selected heart; otherwise a true block flag picks
				// heart_unselected.png and a false one picks heart_disabled.png.
				var photo = item.DateSelect != null ? "heart_selected.png" : (changeValueBlock ? "heart_unselected.png" : "heart_disabled.png");
				// Name is HTML-encoded while Description is appended as markup; each image's
				// onclick passes the category ID to invokeCSCode.
				sb.Append($"<div style=\"clear\"/>" +
					$"<img id=\"favorite-{item.ID}\" onclick=\"javascript: invokeCSCode('{item.ID}');\" src=\"{_imagePath}{photo}\" hspace=\"10\" style=\"width: 25; height: 25; float: right\"/>" +
					"<p>" +
					"<h2 style=\"text - align: center; align: center\">" + WebUtility.HtmlEncode(item.Name) + "</h2>" +
					"</p>" +
					item.Description);
			}

			var testScript = "<script src=\"https://code.jquery.com/jquery-1.11.0.min.js\"></script>";
			return new HtmlWebViewSource
			{
				Html = $"<html>{mScaleMeta}<body>{testScript}{sb.ToString()}{mScript}</body></html>"
			};
		}

		#endregion
	}
}
