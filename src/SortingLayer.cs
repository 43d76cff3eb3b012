/*
 * On Start, applies the configured sorting layer name and order to this GameObject's Renderer.
 */
using UnityEngine;

public class SortingLayer : MonoBehaviour
{
	private Renderer render;

	public int sortingLayerOrder;
	public string layerName = "Default";

	private void Start()
	{
		render = GetComponent<Renderer>();
		render.sortingLayerName = layerName;
		render.sortingOrder = sortingLayerOrder;
	}
}
