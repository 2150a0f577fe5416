/*
 * Draws a small four-point arrowhead polygon, rotated about the centre of its bounding box and
 * filled at a chosen position. The constructor builds the base shape from the main form's scale
 * factor and measures its width and height. SetAngle, SetBrush and SetDrawingOffset store state
 * that Draw reads. Each Draw call rebuilds drawing_points from points in Rotate, then shifts them
 * with MoveDrawingOffset, so the offset is where the box's centre lands.
 */
using System.Drawing;

namespace UniverseConquest2
{
    class Arrow
    {
        /// <summary>
        /// Base shape, not changed after construction; at scale 1 it is (4,0),(8,14),(4,10),(0,14),
        /// giving width 8 and height 14.
        /// </summary>
        Point[] points;
        Point[] drawing_points;
        
        int xoff;
        int yoff;

        int width;
        int height;

        SolidBrush brush;
        int angle;

        public Arrow()
        {
            points = new Point[4];            

            drawing_points = new Point[4];

            int scale_factor = UniverseForm.GetInstance().GetScaleFactor();

            points[0] = new Point(4*scale_factor, 0);
            points[1] = new Point(8*scale_factor, 14*scale_factor);
            points[2] = new Point(4*scale_factor, 10*scale_factor);
            points[3] = new Point(0, 14*scale_factor);

            brush = new SolidBrush(Color.Gray);

            angle = 0;
            width = 0;
            height = 0;

            for (int i = 0; i < drawing_points.Length; i++)
            {
                if (points[i].X > width)
                {
                    width = points[i].X;
                }

                if (points[i].Y > height)
                {
                    height = points[i].Y;
                }                
            }
        }

        public void SetAngle(int a)
        {
            angle = a;
        }

        public void SetBrush(SolidBrush b)
        {
            brush = b;
        }

        public void SetDrawingOffset(int x, int y)
        {
            xoff = x;
            yoff = y;
        }
               

        public void Rotate()
        {
            int w2 = width / 2;
            int h2 = height / 2;
            for (int i = 0; i < drawing_points.Length; i++)
            {                
                // Coordinates are taken relative to the box centre so the rotation turns the arrow
                // in place, then shifted back; the int casts truncate toward zero.
                drawing_points[i].X = points[i].X - w2;
                drawing_points[i].Y = points[i].Y - h2;

                double xx = drawing_points[i].X;
                double yy = drawing_points[i].Y;
                
                drawing_points[i].X = (int)(xx * SinCosTable.GetInstance().Cos(angle) - yy * SinCosTable.GetInstance().Sin(angle));
                drawing_points[i].Y = (int)(xx * SinCosTable.GetInstance().Sin(angle) + yy * SinCosTable.GetInstance().Cos(angle));

                drawing_points[i].X = drawing_points[i].X + w2;
                drawing_points[i].Y = drawing_points[i].Y + h2;
            }
        }

        public int GetSize()
        {
            if (width > height)
            {
                return width;
            }
            return height;
        }

        public void MoveDrawingOffset()
        {
            // Adds to whatever Rotate left, so it must follow Rotate once per draw; with no
            // rotation, scale 1 and offset (100,50), the tip (4,0) lands at (100,43), centred on
            // the offset.
            for (int i = 0; i < drawing_points.Length; i++)
            {
                drawing_points[i].X += xoff;
                drawing_points[i].Y += yoff;
                
                drawing_points[i].X -= width / 2;
                drawing_points[i].Y -= height / 2;
            }
        }

        public void Draw( Graphics g )
        {
            Rotate();
            MoveDrawingOffset();
            g.FillPolygon(brush, drawing_points);
        }
    }
}
