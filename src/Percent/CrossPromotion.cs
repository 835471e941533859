using System;
using UnityEngine;

namespace Percent
{
    /// <summary>
    /// The list of the maker's other games. showAds shows it and tells its views through onStateChange.
    /// </summary>
    public class CrossPromotion : MonoBehaviour
    {
        public enum Status
        {
            SHOW
        }

        public event Action<Status> onStateChange;

        private static CrossPromotion instance;

        private void Awake()
        {
            instance = this;
        }

        public static void showAds()
        {
            if (instance == null)
            {
                return;
            }
            instance.gameObject.SetActive(true);
            if (instance.onStateChange != null)
            {
                instance.onStateChange(Status.SHOW);
            }
        }
    }
}
