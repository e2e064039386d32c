// A small working replacement for the EZCameraShake plug-in: a shake moves the camera's local
// position by its magnitude, at a pace set by its roughness, fading in and then out, and the camera
// comes back to rest after.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
	public class CameraShaker : MonoBehaviour
	{
		public static CameraShaker Instance;

		/// <summary>How much of a shake's magnitude reaches the position.</summary>
		public float positionInfluence = 0.15f;

		Vector3 restPosition;
		readonly List<Shake> shakes = new List<Shake>();

		void Awake()
		{
			Instance = this;
			restPosition = transform.localPosition;
		}

		void Update()
		{
			Vector3 offset = Vector3.zero;
			foreach (Shake shake in shakes)
				offset += shake.Update() * positionInfluence;
			shakes.RemoveAll(s => s.state == CameraShakeState.Inactive);
			transform.localPosition = restPosition + offset;
		}

		public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			shakes.Add(new Shake { magnitude = magnitude, roughness = roughness, fadeInTime = fadeInTime, fadeOutTime = fadeOutTime, tick = Random.Range(0f, 100f) });
		}

		class Shake
		{
			public CameraShakeState state = CameraShakeState.FadingIn;
			public float magnitude, roughness, fadeInTime, fadeOutTime, tick, fade;

			public Vector3 Update()
			{
				if (state == CameraShakeState.FadingIn)
				{
					fade += Time.deltaTime / fadeInTime;
					if (fade >= 1f)
					{
						fade = 1f;
						state = CameraShakeState.FadingOut;
					}
				}
				else
				{
					fade -= Time.deltaTime / fadeOutTime;
					if (fade <= 0f)
					{
						fade = 0f;
						state = CameraShakeState.Inactive;
					}
				}
				tick += Time.deltaTime * roughness;
				return new Vector3(Mathf.Sin(tick * 7.3f), Mathf.Sin(tick * 5.9f + 1f), 0f) * (magnitude * fade);
			}
		}
	}
}
