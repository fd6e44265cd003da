/*
 * Color helpers that lighten a color toward white and pack a color into Excel's numeric RGB form.
 */
namespace ExcelDiffTool.Extentions
{
	/// <summary>
	/// System.Drawing.Color拡張クラス。
	/// </summary>
	static class ColorExtentions
	{
		/// <summary>
		/// 色変換（明度アップ）を行います
		/// </summary>
		/// <param name="color">元色。</param>
		public static System.Drawing.Color ThinDownColor( this System.Drawing.Color color )
		{
			// R,G,Bすべて白から6割けた値にする
			int r = color.R + ( 255 - color.R ) / 10 * 6;
			// The gap to 255 is divided by 10 before multiplying by 6, so a component of 0 becomes
			// 25*6 = 150 and 255 stays 255.
			int g = color.G + ( 255 - color.G ) / 10 * 6;
			int b = color.B + ( 255 - color.B ) / 10 * 6;
			return System.Drawing.Color.FromArgb( r, g, b );
		}

		/// <summary>
		/// ExcelRGB値へ変換します。
		/// </summary>
		/// <param name="color">色。</param>
        public static double ToExcelRGB( this System.Drawing.Color color )
        {
            // Red fills the lowest byte and blue the highest, so pure red (255,0,0) gives 255 and
            // pure blue gives 16711680.
            return color.R + color.G * 256 + color.B * 256 * 256;
        }
	}
}
