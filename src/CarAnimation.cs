/*
 * Cycles ActiveSprite through CarSprites, one frame per 0.025 s of unscaled time, so it keeps
 * animating while timeScale is zero.
 */
using UnityEngine;

public class CarAnimation : MonoBehaviour
{
    public Sprite[] CarSprites;
    public SpriteRenderer ActiveSprite;

    float timer;
    int index;

    void Update()
    {

        timer += Time.unscaledDeltaTime;

        if (timer >= 0.025F)
        {
            index++;
            if (index >= CarSprites.Length)
                index = 0;

            ActiveSprite.sprite = CarSprites[index];

            timer = 0;
        }
    }
}
