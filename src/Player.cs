/*
 * Plain record of a player's name, id, state and running counts.
 */
namespace UniverseConquest2 {
class Player
{
	public string	name;
	public int		id;
	public int		state;
	public int		ship_built;
	public int		planets_conquered;
	public Player()
	{
	}
}

}
