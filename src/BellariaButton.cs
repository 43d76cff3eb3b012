/*
 * A UI button with optional shine, particle and animator effects. Playing the particle effect
 * switches its object on, starts it, and a coroutine switches the object off again once the
 * system's duration has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class BellariaButton : Button {
  public GameObject ShineObject;
  public ParticleSystem ParticleEffect;
  public Animator Animator;

  /// <summary>
  /// Does nothing when no Animator is assigned; otherwise it fires the Reset trigger.
  /// </summary>
  public void ResetAnimations() {
    if(this.Animator != null) {
      Animator.SetTrigger("Reset");
    }
  }

  public void ToggleShine(bool value) {
    if(ShineObject != null) {
      ShineObject.SetActive(value);
    }
  }

  public void PlayAnimation(string animation) {
    Animator.SetTrigger(animation);
  }

  public void PlayParticleEffect() {
    this.ParticleEffect.gameObject.SetActive(true);
    ParticleEffect.Play();

    // With a duration of 2 seconds, the effect object is hidden 2 seconds after it starts.
    this.StartCoroutine(this.StopParticles(ParticleEffect.duration));
  }

  IEnumerator StopParticles(float time) {
    yield return new WaitForSeconds(time);
    this.ParticleEffect.gameObject.SetActive(false);
  }

  IEnumerator StopAnimation(float time) {
    yield return new WaitForSeconds(time);
  }
}
