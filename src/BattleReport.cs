/*
 * Plain record of one battle: a map position, two name strings and an integer result, starting as
 * zero and null.
 */
namespace UniverseConquest2
{
    class BattleReport
    {
        public int px;
        public int py;
        public string name;
        public string name1;
        public int result;

        public BattleReport()
        {
            name = null;
            name1 = null;
            px = py = result = 0;
        }
    }
}
