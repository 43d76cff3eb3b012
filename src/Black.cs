/*
 * Fades a black sprite out and then back in. Update adds Time.unscaledTime * multiplier to alpha
 * each frame, so the step grows the longer the app has run, and it stops once alpha leaves (0, 1].
 * Two seconds after Start, ChangeMultiplier flips the sign and restarts the loop.
 */
using UnityEngine;

public class Black : MonoBehaviour
{
    public SpriteRenderer BlackColor;
    private float alpha = 1f;
    private float multiplier = -0.005f;
    private bool run = true;

    void Start()
    {
        BlackColor.color = new Color(0f, 0f, 0f, alpha);
        Invoke("ChangeMultiplier", 2f);
    }

    void Update()
    {
        if (run)
        {
            alpha = alpha + (Time.unscaledTime * multiplier);
          
            if (alpha > 0 && alpha <= 1)
            {
                BlackColor.color = new Color(0f, 0f, 0f, alpha);
            }
            else if(alpha> 1){
                run = false;
                alpha = 1f;
            }
            else 
            {
                run = false;
                alpha = 0f;
            }
        }
    }

    void ChangeMultiplier()
    {
        multiplier *= -1;
        run = true;
    }
}
