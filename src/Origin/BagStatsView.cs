/*
 * Shows per-club stat items for a user's bag, or an empty-bag panel when there is no bag or it has
 * no clubs. Both Init and re-enabling rebuild the view, and a coroutine reveals the items one per
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Origin
{
    public class BagStatsView : MonoBehaviour
    {
        [SerializeField] private GameObject _clubsContent;
        [SerializeField] private GameObject _emptyBagInfo;
        [SerializeField] private ClubStatItemView[] _clubStatItems;

        private UserBag _bag;
        /// <summary>
        /// Cached so that every frame's yield reuses one instance.
        /// </summary>
        private WaitForEndOfFrame _wait = new WaitForEndOfFrame();
        private bool _coroutineIsRunning;
        private Coroutine _showItemsCoroutine;

        private void OnEnable()
        {
            ShowStats();
        }

        public void Init(UserBag bag)
        {
            _bag = bag;
            ShowStats();
        }

        public void DeInit()
        {
            _bag = null;
            HideAllItems();
        }

        private void ShowStats()
        {
            var active = _bag != null && _bag.Clubs.Count > 0;
            _clubsContent.SetActive(active);
            _emptyBagInfo.SetActive(!active);
            HideAllItems();
            if (active)
            {
                // A reveal still in progress is stopped first, so two coroutines never fill the
                // same item views.
                if (_coroutineIsRunning && _showItemsCoroutine != null)
                {
                    StopCoroutine(_showItemsCoroutine);
                }

                _showItemsCoroutine = StartCoroutine(InitAndShowItems());
            }
        }

        private IEnumerator InitAndShowItems()
        {
            _coroutineIsRunning = true;
            // Clubs are sorted by their default comparison, and then the first min(item views,
            // clubs) are shown; with 8 views and 5 clubs, five appear over five frames.
            var orderedClubs = _bag.ClubsInBag;
            orderedClubs.Sort();
            for (var i = 0; i < _clubStatItems.Length; i++)
            {
                if (i >= _clubStatItems.Length || i >= orderedClubs.Count) yield break;
                _clubStatItems[i].Init(orderedClubs[i].Club);
                _clubStatItems[i].Show();
                yield return _wait;
            }

            _coroutineIsRunning = false;
        }

        private void HideAllItems()
        {
            foreach (var item in _clubStatItems)
            {
                item.Hide();
            }
        }
    }
}
