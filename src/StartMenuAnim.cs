/*
 * Pulses the tap prompt's opacity while the object is enabled, and stops the pulse when it is
 * disabled.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
public class StartMenuAnim : MonoBehaviour
{
    public TextMeshProUGUI tapText;
    Sequence fading;
    public float fadeSpeed = 0.5f;
    private void OnEnable()
    {
        fading = DOTween.Sequence();
        fading.Append(tapText.DOFade(0.1f, fadeSpeed));
        // -1 repeats forever, and Yoyo fades back up on every other pass.
        fading.SetLoops(-1, LoopType.Yoyo);
        fading.Play();
    }

    private void OnDisable()
    {
        fading.Kill();
        // Killing the sequence leaves the text mid-fade, so alpha is set back to fully opaque.
        tapText.alpha = 1f;
    }
}
