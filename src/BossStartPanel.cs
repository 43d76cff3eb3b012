using System.Collections;
using Bellaria.GhostSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boss's introduction before a boss race: picture, name and start line; then the countdown.
/// </summary>
public class BossStartPanel : MonoBehaviour
{
    public Image BossImage;
    public Image BossNameImage;
    public Text BossLineText;
    public Animator Animator;
    public float IntroductionTime = 3f;

    /// <summary>
    /// The boss (or the tutorial track) races as the ghost of its recorded run.
    /// </summary>
    void OnEnable()
    {
        if (BossManager.Instance.SelectedBoss.BossGhost != null)
            GhostManager.Instance.AddGhost(BossManager.Instance.SelectedBoss.BossGhost);
    }

    public void StartBossIntroduction()
    {
        BossImage.sprite = BossManager.Instance.GetSelectedBossSprite;
        BossNameImage.sprite = BossManager.Instance.GetSelectedBossNameSprite;
        BossLineText.text = BossManager.Instance.SelectedBoss.StartLine;
        Animator.Play(Animations.BOSS_START);
        StartCoroutine(Introduction());
    }

    IEnumerator Introduction()
    {
        yield return new WaitForSeconds(IntroductionTime);
        RaceCountdown.instance.SetUpRaceStart();
        gameObject.SetActive(false);
    }
}
