/*
 * Text box with the game's colors and font; OnPaint draws only a white one-pixel frame, inset by
 * one so the right and bottom edges stay inside the client area.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UniverseConquest2 {
class gEdit : TextBox
{
	public gEdit() : base()
	{
		this.BackColor = Color.FromArgb(30, 30, 70);
		this.ForeColor = Color.Wheat;
		this.Font = new Font("UC2Font", 13);
		
		this.BorderStyle = BorderStyle.FixedSingle;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		e.Graphics.DrawRectangle(new Pen(Color.White), 
						new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1));
	}

	protected override void OnPaintBackground(PaintEventArgs e)
	{
	}

}
}
