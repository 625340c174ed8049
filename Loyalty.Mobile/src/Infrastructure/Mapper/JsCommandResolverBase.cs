/*
 * Base for resolvers that, when constructed, read two embedded text resources, the page script and
 * the scale meta markup, into protected fields.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
	public abstract class JsCommandResolverBase
	{
		protected string mScript;
		protected string mScaleMeta;

		public JsCommandResolverBase()
		{
			Initialize();
		}

		void Initialize()
		{
			// Resources come from the assembly holding FavoriteCategoriesProfile and are read
			// again for every new instance.
			using (var stream = typeof(FavoriteCategoriesProfile).GetTypeInfo().Assembly.GetManifestResourceStream("Loyalty.Mobile.Resources.favoriteCategoryHtmlScript.txt"))
			{
				using (var sr = new StreamReader(stream))
				{
					mScript = sr.ReadToEnd();
				}
			}

			using (var stream = typeof(FavoriteCategoriesProfile).GetTypeInfo().Assembly.GetManifestResourceStream("Loyalty.Mobile.Resources.scaleMetaData.txt"))
			{
				using (var sr = new StreamReader(stream))
				{
					mScaleMeta = sr.ReadToEnd();
				}
			}
		}
	}
}
