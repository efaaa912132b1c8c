/*
 * Colors the brick's own mesh material and sets its child Visor's material to white.
 */
using UnityEngine;
using Game.Logic.Entities;

namespace Game.Utils
{
public class AngryBrickPainter : Painter
    {

    public override void SetColor(Color color)
        {
        GetComponent<MeshRenderer>().material.color = color;
        Transform t = transform.FindChild("Visor");
        t.GetComponent<MeshRenderer>().material.color = Color.white;
        }

    }
}
