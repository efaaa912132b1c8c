/*
 * Applies the given color only to the material of the child named "color".
 */
using UnityEngine;
using Game.Logic.Entities;

namespace Game.Utils
{
public class MonsterBigPainter : Painter
    {

    public override void SetColor(Color color)
        {
        Transform t = transform.FindChild("color");
        t.GetComponent<MeshRenderer>().material.color = color;
        }

    }
}
