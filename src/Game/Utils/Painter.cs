/*
 * Abstract hook that lets projectiles recolour an entity with its shooter's colour.
 */
using UnityEngine;

namespace Game.Utils
{
	/// <summary>
	/// The painter just handles the colors of the an object.
	/// It's used for setting them.
	/// </summary>
	public abstract class Painter : MonoBehaviour
	{

		public abstract void SetColor(Color color);

	}

}
