/*
 * Groups BannerType values into horizontal and vertical families of three placements each; a value
 * in neither family makes both checks return false.
 */
namespace NORLETEC.Framework.Forms.Designer
{
	internal static class BannerTypeExtensions
	{
		public static bool IsHorizontal(this BannerType source)
		{
			return source == BannerType.HorizontalCenter ||
				source == BannerType.HorizontalBottom ||
				source == BannerType.HorizontalTop;
		}

		public static bool IsVertical(this BannerType source)
		{
			return source == BannerType.VerticalCenter ||
				source == BannerType.VerticalBottom ||
				source == BannerType.VerticalTop;
		}
	}
}
