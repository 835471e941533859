/*
 * Moves this object's ScrollRect back to its start whenever the linked CrossPromotion reports
 * SHOW. Awake subscribes to that event and caches the ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Percent.View
{
    // 최초 로컬 패키지 리스트를 표시할 때 스크롤바 위치를 이동해주는 클래스
    public class SlideToFirst : MonoBehaviour
    {
        public CrossPromotion crossPromotion;
        private ScrollRect scrollRect;

        private void Awake()
        {
            // crossPromotion must be assigned before Awake runs, or subscribing throws.
            crossPromotion.onStateChange += onCrossPromotionStateChange;
            scrollRect = GetComponent<ScrollRect>();
        }

        private void onCrossPromotionStateChange(CrossPromotion.Status state)
        {
            switch (state)
            {
                case CrossPromotion.Status.SHOW:
                    move();
                    break;
            }
        }

        internal void move()
        {
            // An x of 0 is the left edge and a y of 1 is the top.
            scrollRect.normalizedPosition = new Vector2(0f, 1f);
        }
    }
}
