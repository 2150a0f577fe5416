/*
 * Holds a planet's state: position, ownership, ships, production and upgrade fields, plus a base
 * ship speed that bonuses scale.
 */
namespace UniverseConquest2
{
    public class Planet
    {
        /// <summary>
        /// Stored as double though SetPos takes ints; GetPx and GetPy truncate back.
        /// </summary>
        private double px;
        private double py;

        public int production;
        public int ships;
        public int owner;
        public int type;
        public int size;
        public int moon;
        public int angle;
        public int moon_speed;
        private int ships_speed; // basic value (without bonuses)

        public int defence;
        public int production_bonus;
        public int ship_speed_bonus;
        public int curr_upgrade;
        public int curr_progress;

        public int GetPx()
        {
            return (int)px;
        }

        public int GetPy()
        {
            return (int)py;
        }

        public void SetPos(int x, int y)
        {
            px = x;
            py = y;
        }

        // basic value
        public int GetBasicShipSpeed()
        {
            return ships_speed;
        }

        // bonus value
        public int GetShipSpeed()
        {
            // Each bonus level adds 10 percent: base 20 with ship_speed_bonus 3 gives factor 1.3
            // and speed 26, truncated toward zero.
            double fc = (100 + ship_speed_bonus * 10d) / 100;
            return (int)(ships_speed * fc);
        }

        public void SetShipSpeed(int sp)
        {
            ships_speed = sp;
        }
    }
}
