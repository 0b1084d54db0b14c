/*
 * Each frame shifts the first material's detail albedo texture offset by speed times frame time,
 * scrolling it at speed UV units per second.
 */
using UnityEngine;

public class UVDetailMapScroller : MonoBehaviour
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
			renderer.materials[0].SetTextureOffset("_DetailAlbedoMap", renderer.materials[0].GetTextureOffset("_DetailAlbedoMap") + speed * Time.deltaTime);
		}
	}
}
