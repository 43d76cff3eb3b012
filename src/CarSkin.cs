using UnityEngine;

/// <summary>
/// The skins of a car body: ChangeSkin puts the skin's material on the body's renderers.
/// </summary>
public class CarSkin : MonoBehaviour
{
    public Material[] Skins;
    public Renderer[] BodyRenderers;

    public void ChangeSkin(int skinIndex)
    {
        if (skinIndex < 0 || skinIndex >= Skins.Length)
            skinIndex = 0;
        foreach (Renderer bodyRenderer in BodyRenderers)
            bodyRenderer.sharedMaterial = Skins[skinIndex];
    }
}
