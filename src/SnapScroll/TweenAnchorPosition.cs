/*
 * Animates a RectTransform's anchoredPosition from its current value to a target over duration
 * seconds of unscaled time, shaped by an easing curve. Run records the start and target and resets
 * the clock. The owner must call Update every frame; Update waits out delay, then sets the eased
 * position. On reaching duration it stops, restarts from the start (Loop) or swaps the ends
 * (PingPong). Because it uses unscaled time, it still moves while Time.timeScale is 0.
 */
using System;
using UnityEngine;

namespace SnapScroll {
	[Serializable]
	public class TweenAnchorPosition {
		[SerializeField] private bool isRunning;
		[SerializeField] private float time;
		[SerializeField] private RectTransform transform;
		[SerializeField] private Vector2 from;
		[SerializeField] private Vector2 to;
		[SerializeField] private float duration = 0.5f;
		/// <summary>
		/// Counted down in place and not restored by Run, so it delays only the first run after it
		/// is set.
		/// </summary>
		[SerializeField] private float delay;
		[SerializeField] private Ease ease = Ease.OutQuart;
		[SerializeField] private Loop loop;

		public bool IsRunning => isRunning;

		public float Duration {
			get => duration;
			set => duration = value;
		}

		public float Delay {
			get => delay;
			set => delay = value;
		}

		public Ease Ease {
			get => ease;
			set => ease = value;
		}

		public Loop Loop {
			get => loop;
			set => loop = value;
		}

		public void Run( RectTransform transform, Vector2 to ) {
			isRunning = true;
			time = 0;
			this.transform = transform;
			from = transform.anchoredPosition;
			this.to = to;
		}

		public void Update() {
			if (!isRunning)
				return;

			if (delay > 0) {
				delay -= Time.unscaledDeltaTime;
				// The frame that uses up the delay adds no time, and the leftover below zero is
				// dropped.
				return;
			}

			time += Time.unscaledDeltaTime;
			if (time >= duration) {
				// Lands exactly on to, discarding any time past duration.
				transform.anchoredPosition = from + (to - from);
				if (loop == Loop.None)
					Stop();
				else if (loop == Loop.Loop) {
					transform.anchoredPosition = from;
					// Loop jumps back to from and restarts the clock toward the same target.
					Run(transform, to);
				}
				else if(loop == Loop.PingPong) {
					var temp = from;
					from = to;
					to = temp;
					// After the swap, Run reads the current position, the old target, as the new
					// start, so the content heads back to where it began.
					Run(transform, to);
				}
			}
			else {
				// With duration 0 this branch is never reached, since time starts at 0 and time >=
				// 0 always holds.
				var progress = EvaluateProgress(time, ease, duration);
				transform.anchoredPosition = from + (to - from) * progress;
			}
		}

		public void Stop() {
			isRunning = false;
		}


		/// <summary>
		/// Returns the eased fraction of the way done at time t, 0 at t = 0 and 1 at t = duration
		/// for these curves. For the default OutQuart, halfway (t 0.25, duration 0.5) gives 1 -
		/// 0.5^4 = 0.9375. An Ease without a case returns 0, so the content sits at from until the
		/// final frame sets it to to.
		/// </summary>
		static float EvaluateProgress( float t, Ease ease, float duration ) {
			switch (ease) {
				case Ease.Linear:
					return t / duration;
				case Ease.InQuad:
					return (t /= duration) * t;
				case Ease.OutQuad:
					return -(t /= duration) * (t - 2);
				case Ease.InOutQuad:
					// The InOut cases rescale t to 0..2 against half the duration. They use the
					// in-curve for the first half and the mirrored out-curve for the second.
					if ((t /= duration / 2) < 1) return 0.5f * t * t;
					return -0.5f * ((--t) * (t - 2) - 1);
				case Ease.InCubic:
					return (t /= duration) * t * t;
				case Ease.OutCubic:
					return ((t = t / duration - 1) * t * t + 1);
				case Ease.InOutCubic:
					if ((t /= duration / 2) < 1) return 0.5f * t * t * t;
					return 0.5f * ((t -= 2) * t * t + 2);
				case Ease.InQuart:
					return (t /= duration) * t * t * t;
				case Ease.OutQuart:
					return -((t = t / duration - 1) * t * t * t - 1);
				case Ease.InOutQuart:
					if ((t /= duration / 2) < 1) return 0.5f * t * t * t * t;
					return -0.5f * ((t -= 2) * t * t * t - 2);
				case Ease.InQuint:
					return (t /= duration) * t * t * t * t;
				case Ease.OutQuint:
					return ((t = t / duration - 1) * t * t * t * t + 1);
				case Ease.InOutQuint:
					if ((t /= duration / 2) < 1) return 0.5f * t * t * t * t * t;
					return 0.5f * ((t -= 2) * t * t * t * t + 2);
				case Ease.InSine:
					return -Mathf.Cos(t / duration * (Mathf.PI / 2)) + 1;
				case Ease.OutSine:
					return Mathf.Sin(t / duration * (Mathf.PI / 2));
				case Ease.InOutSine:
					return -0.5f * (Mathf.Cos(Mathf.PI * t / duration) - 1);
				case Ease.InExpo:
					// The formula alone gives 2^-10, about 0.001, at t = 0, so the start is pinned
					// to exactly 0; OutExpo likewise pins the end to 1.
					if (Mathf.Abs(t) < Mathf.Epsilon)
						return 0;
					return Mathf.Pow(2, 10 * (t / duration - 1));
				case Ease.OutExpo:
					if (Mathf.Abs(t - duration) < Mathf.Epsilon)
						return 1;
					return -Mathf.Pow(2, -10 * t / duration) + 1;
				case Ease.InOutExpo:
					if (Mathf.Abs(t) < Mathf.Epsilon)
						return 0;
					if (Mathf.Abs(t - duration) < Mathf.Epsilon)
						return 1;
					if ((t /= duration / 2) < 1) return 0.5f * Mathf.Pow(2, 10 * (t - 1));
					return 0.5f * (-Mathf.Pow(2, -10 * --t) + 2);
				case Ease.InCirc:
					return -(Mathf.Sqrt(1 - (t /= duration) * t) - 1);
				case Ease.OutCirc:
					return Mathf.Sqrt(1 - (t = t / duration - 1) * t);
				case Ease.InOutCirc:
					if ((t /= duration / 2) < 1) return -0.5f * (Mathf.Sqrt(1 - t * t) - 1);
					return 0.5f * (Mathf.Sqrt(1 - (t -= 2) * t) + 1);
			}

			return 0;
		}
	}
}
