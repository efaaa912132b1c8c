/*
 * Painter that sets the color of the MeshRenderer material on this GameObject.
 */
namespace Game.Utils
{
	using UnityEngine;

	public class DefaultPainter: Painter
	{
		public override void SetColor( Color color )
		{
			GetComponent<MeshRenderer>().material.color = color;
		}
	}
}
