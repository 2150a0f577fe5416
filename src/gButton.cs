/*
 * Button and text-box styling: a dark blue background, wheat text and the game font. Mouse down
 * and up set and clear is_pushed and repaint, and the empty background handler skips the default
 * background fill.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UniverseConquest2 {
class gButton : Button
{
	private Bitmap	offBmp, onBmp;
	private int		is_pushed;
	private Font	font;

	public gButton() : base()
	{
		this.BackColor = Color.FromArgb(30, 30, 80);
		this.ForeColor = Color.Wheat;
		this.Font = new Font("UC2Font", 13);
	}

	public void SetBitmaps(string on, string off)
	{
		offBmp = new Bitmap(off);
		onBmp = new Bitmap(on);
	}

	protected override void OnMouseUp(MouseEventArgs e) 
	{
		base.OnMouseUp(e);
		is_pushed = 0;
		Invalidate();
	}

	protected override void OnMouseDown(MouseEventArgs e) 
	{
		base.OnMouseDown(e);
		is_pushed = 1;
		Invalidate();
	}

	protected override void OnPaintBackground(PaintEventArgs e)
	{
	}
}
}
