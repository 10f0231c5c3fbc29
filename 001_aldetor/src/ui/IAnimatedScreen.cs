/*
 * Base screen that adds optional fade-in and fade-out animations and sounds. FadeIn and FadeOut
 * play a clip and queue the caller's callback. The callback runs only when a subclass calls
 * checkFading from its own per-frame code after the Animation has stopped. Without an Animation
 * component or clip, the callback runs immediately.
 */
using aldetor.sound;
using aldetor.util;
using UnityEngine;

namespace aldetor.ui {
public abstract class IAnimatedScreen : IScreen {
    [Header("Screen Animations")]
    [SerializeField] private Animation      animationComp;
    [SerializeField] private AnimationClip  fadeInAnim;
    [SerializeField] private AnimationClip  fadeOutAnim;

    [Header("SFX")]
    [SerializeField] private AudioClipWithVolumeConfig fadeInSound;
    [SerializeField] private AudioClipWithVolumeConfig fadeOutSound;

    private bool            isFading;
    /// <summary>
    /// Callbacks waiting for the current fade; FadeIn and FadeOut share this list and the isFading
    /// flag.
    /// </summary>
    private CallbackList    fadeCallbacks = new CallbackList();

    /// <summary>
    /// Does nothing unless a fade was started and the Animation has stopped playing; it has to be
    /// polled every frame by the subclass.
    /// </summary>
    protected void checkFading() {
        if (isFading && animationComp != null
            && !animationComp.isPlaying) {
            isFading = false;
            fadeCallbacks.CallCallbacks();
        }
    }

    public override void FadeIn(System.Action _callback) {
        // The sound plays even when no animation is configured.
        if (fadeInSound != null && MenuAudioSource.Instance != null) {
            MenuAudioSource.Instance.PlayOneShot(fadeInSound);
        }
        if (animationComp != null && fadeInAnim != null) {
            isFading = true;
            fadeCallbacks.AddCallback(_callback);
            animationComp.Play(fadeInAnim.name);
        } else {
            // Runs the callback synchronously when there is nothing to animate, so the caller does
            // not wait on checkFading.
            _callback();
        }
    }

    public override void FadeOut(System.Action _callback) {
        if (fadeOutSound != null && MenuAudioSource.Instance != null) {
            MenuAudioSource.Instance.PlayOneShot(fadeOutSound);
        }
        if (animationComp != null && fadeOutAnim != null) {
            isFading = true;
            // A fade started while another is running adds its callback to the earlier one, and
            // both wait for the Animation to stop.
            fadeCallbacks.AddCallback(_callback);
            animationComp.Play(fadeOutAnim.name);
        } else {
            _callback();
        }
    }
}
}
