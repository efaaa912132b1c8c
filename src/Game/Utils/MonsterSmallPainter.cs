/*
 * Applies the given color to the skinned mesh material on the child named "Color".
 */
using UnityEngine;
using Game.Logic.Entities;

namespace Game.Utils
{
public class MonsterSmallPainter : Painter
    {

    public override void SetColor(Color color)
        {
        Transform t = transform.FindChild("Color");
        t.GetComponent<SkinnedMeshRenderer>().material.color = color;
        }

    }
}
