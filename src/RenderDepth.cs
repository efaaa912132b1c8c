/*
 * Sets the attached camera to render a depth-and-normals texture whenever enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RenderDepth : MonoBehaviour
{
	void OnEnable()
	{
		this.GetComponent<Camera>().depthTextureMode = DepthTextureMode.DepthNormals;
	}
}
