/*
 * Holds a fleet's ship count, owner, destination, selection flag, speed and a position kept in
 * doubles.
 */
namespace UniverseConquest2
{
    class Fleet
    {
        // fleet attributes
        public int ships;
        public int owner;

        // destination coords
        public int dest_x;
        public int dest_y;

        // fleet position
        private double px;
        private double py;

        public int selected;
        public int speed;

        public int GetPx()
        {
            return (int)px;
        }

        public int GetPy()
        {
            return (int)py;
        }

        // called by moving algorithm
        public void SetPos(double x, double y)
        {
            px = x;
            py = y;
        }

        public double GetDoublePx()
        {
            return px;
        }

        public double GetDoublePy()
        {
            return py;
        }
    }
}
