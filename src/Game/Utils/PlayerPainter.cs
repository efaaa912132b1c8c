/*
 * Sets the given color on the Light of the first child's first child.
 */
using UnityEngine;
using Game.Logic.Entities;

namespace Game.Utils
{
    public class PlayerPainter : Painter
    {

        public override void SetColor(Color color)
        {
            Light light = transform.GetChild(0).GetChild(0).GetComponent<Light>();
            light.color = color;
        }
    }
}
