/*
 * Painter whose SetColor ignores the color and changes nothing.
 */
namespace Game.Utils
{
	using UnityEngine;

	public class EmptyPainter: Painter
	{
		public override void SetColor( Color color ) { }
	}
}
