using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace xoom.net
{
	/// <summary>
	/// The picture box of the magnifier. It chooses how the small capture is stretched, because a
	/// magnifier shows each screen pixel as a sharp block unless smooth scaling is asked for.
	/// </summary>
	public class CapturePictureBox : PictureBox
	{
		/// <summary>
		/// Quality Zoom: true draws the stretched capture smoothly (high-quality bicubic), false
		/// draws each captured pixel as a sharp square block (nearest neighbour, no half-pixel shift).
		/// </summary>
		public bool QualityZoom;

		protected override void OnPaint( PaintEventArgs e )
		{
			e.Graphics.InterpolationMode = this.QualityZoom ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
			e.Graphics.PixelOffsetMode = this.QualityZoom ? PixelOffsetMode.Default : PixelOffsetMode.Half;
			base.OnPaint( e );
		}
	}
}
