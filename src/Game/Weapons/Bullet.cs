namespace Game.Weapons
{

	/// <summary>
	/// A plain projectile
	/// </summary>
	public class Bullet : Projectile
	{
	}

}
