/*
 * Each frame adds speed times frame time to the material's main texture offset, scrolling the
 * texture at speed UV units per second.
 */
using UnityEngine;

public class UVMapScroller : MonoBehaviour
{
	public Vector2 speed;

	private MeshRenderer renderer;

	private void Start()
	{
		renderer = GetComponent<MeshRenderer>();
	}
	private void Update()
	{
		if (renderer != null)
		{
			renderer.material.mainTextureOffset += speed * Time.deltaTime;
		}
	}
}
