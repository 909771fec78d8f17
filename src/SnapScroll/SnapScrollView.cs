/*
 * Turns a ScrollRect into a paged view that moves its content one page per input, horizontally or
 * vertically, and wraps around at either end. Each direction method sets scrollDelta to half a
 * page, handles the wrap and lets StepPage change page. It then calls RefreshPage or
 * RefreshPageVertical to place content at pageSize times page and raise OnPageChanged. The move is
 * animated by the tween field, which only advances while Update calls it each frame.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SnapScroll {
	[AddComponentMenu("UI/SnapScrollView", 100)]
	public class SnapScrollView : ScrollRect {
		/// <summary>
		/// Current page index; RefreshPage places content at x = -pageSize * page, e.g. page 2 with
		/// pageSize 800 gives -1600.
		/// </summary>
		public int page = 0;

        [SerializeField] private int maxPage = 0;

		[SerializeField] private float pageSize = 0f;

		public int Page {
			get => page;
			set => page = value;
		}

		public int MaxPage {
			get => maxPage;
			set => maxPage = value;
		}

		public float PageSize {
			get => pageSize;
			set => pageSize = value;
		}

		public float ScrollableDistance {
			get => scrollableDistance;
			set => scrollableDistance = value;
		}

		[SerializeField] private float scrollableDistance = 2f;

		[SerializeField] private TweenAnchorPosition tween = null;

		public TweenAnchorPosition Tween => tween;

		public event Action OnPageChanged;

		/// <summary>
		/// Signed step that each direction method sets and StepPage reads. Half a page either way is
		/// exactly StepPage's threshold for turning one page.
		/// </summary>
		float scrollDelta;

		void Update() {
			if (tween.IsRunning)
				tween.Update();
		}

		public void OnRight( InputAction.CallbackContext context )
        {
            // The context is not read, so each time the action invokes this, one page is turned.
            Right();
		}

		public void OnLeft( InputAction.CallbackContext context )
		{
			Left();
		}

		public void OnDown(InputAction.CallbackContext context)
		{
			Down();
		}

		public void OnUp(InputAction.CallbackContext context)
		{
			Up();
		}

		/// <summary>
		/// Pages run from 0 to maxPage - 1. From the last page, page is set to -1 so that StepPage's
		/// one-page step lands on 0.
		/// </summary>
		public void Right()
		{
			scrollDelta = pageSize / 2;
			if( page >= maxPage - 1 ) {
				page = -1;
                StepPage();
                RefreshPage();
				return;
			}

            StepPage();
            RefreshPage();
        }

		public void Left()
		{
			scrollDelta = -pageSize / 2;
			// From page 0, page is set to MaxPage so that StepPage's step back lands on MaxPage -
			// 1. With MaxPage 0 it stays at 0.
			if( page <= 0 ) {
                page = MaxPage;
                StepPage();
                RefreshPage();
				return;
			}

            StepPage();
            RefreshPage();
        }

		public void Down()
		{
			// Same steps as Right, but the content moves along y.
			scrollDelta = pageSize / 2;
			if( page >= maxPage - 1 ) {
                page = -1;
                StepPage();
                RefreshPageVertical();
                return;
			}

            StepPage();
            RefreshPageVertical();
        }

		public void Up()
		{
			scrollDelta = -pageSize / 2;
			if( page <= 0 ) {
                page = MaxPage;
                StepPage();
                RefreshPageVertical();
                return;
			}

            StepPage();
            RefreshPageVertical();
        }

		public void SetSlot( int num, bool isHorizontal = true ) {
			// Sets page to num as given, with no wrap, then animates and fires OnPageChanged.
			page = num;
			if (isHorizontal)
				RefreshPage();
			else
				RefreshPageVertical();
		}

        void StepPage() {
			float distance = Mathf.Abs(scrollDelta);
			bool isToNext = false;
			bool isToRight = false;
			// Direction methods always set exactly half a page, so this passes; with pageSize 0, a
			// distance of 0 meets the 0 threshold too.
			if (distance >= pageSize / 2) {
				isToNext = true;
				isToRight = scrollDelta >= 0;
			}

			if (isToNext) {
				// Stepping up stops at maxPage and stepping down stops at 0; the callers' wrap
				// keeps pages within 0 to maxPage - 1.
				if (isToRight && page < maxPage ||
					!isToRight && page >= 1) {
					page += isToRight ? 1 : -1;
				}
			}
		}

		private void RefreshPage( bool isPlayAnimation = true ) {
			var contentAnchoredPos = content.anchoredPosition;
            // Negative x slides the content left, so page 1 sits where page 0 was.
            contentAnchoredPos.x = -pageSize * page;

			if( isPlayAnimation ) {
                // The tween starts from the content's current position, so a new call
                // mid-animation continues from wherever the content is.
                tween.Run(content, contentAnchoredPos);
			}
			else {
				content.anchoredPosition = contentAnchoredPos;
			}

			OnPageChanged?.Invoke();
		}

        private void RefreshPageVertical(bool isPlayAnimation = true)
        {
            var contentAnchoredPos = content.anchoredPosition;
            // Positive y moves the content up one pageSize per page, unlike the negative x used
            // horizontally.
            contentAnchoredPos.y = pageSize * page;

            if (isPlayAnimation)
            {
                tween.Run(content, contentAnchoredPos);
            }
            else
            {
                content.anchoredPosition = contentAnchoredPos;
            }

            OnPageChanged?.Invoke();
        }
    }
}
