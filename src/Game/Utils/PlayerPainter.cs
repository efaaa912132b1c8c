using UnityEngine;
using Game.Logic.Entities;

namespace Game.Utils
{
    public class PlayerPainter : Painter
    {

        public override void SetColor(Color color)
        {
            GameObject go = gameObject;
            Transform l = go.transform.GetChild(0).GetChild(0);
            Light light = l.GetComponent<Light>();
            light.color = color;
        }
    }
}
