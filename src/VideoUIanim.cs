/*
 * Pulses a UI element while it is enabled. It shrinks to 90% over half a second, grows back over
 * half a second, and repeats until disabling kills the sequence.
 */
using DG.Tweening;
using UnityEngine;

public class VideoUIanim : MonoBehaviour
    {
        Sequence inout;
        public RectTransform obj;

        private void OnEnable()
        {
            // Resets the scale so each enable starts from full size.
            obj.localScale =new Vector3(1f,1f,1f);
            inout = DOTween.Sequence();
            inout.Append(obj.DOScale(new Vector3(0.9f,0.9f,1f),.5f).SetEase(Ease.InSine));
            inout.Append(obj.DOScale(new Vector3(1f,1f,1f),.5f).SetEase(Ease.OutSine));
            inout.SetLoops(-1,LoopType.Restart);
            inout.Play();
        }

        private void OnDisable()
        {
            inout.Kill();
        }
    }
