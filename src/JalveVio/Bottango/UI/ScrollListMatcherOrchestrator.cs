namespace JalveVio.Bottango.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Keeps the vertical scroll of the matched lists (track rows, keyframe rows) on the leading
    /// list's. A re-evaluation asked for later runs on the next Update; OnAllMatchersComplete is
    /// raised each time all lists match again.
    /// </summary>
    public class ScrollListMatcherOrchestrator : MonoBehaviour
    {
        public static ScrollListMatcherOrchestrator instance { get; private set; }
        public static event Action OnAllMatchersComplete;

        [SerializeField] private ScrollRect leader;
        [SerializeField] private List<ScrollRect> matchers = new List<ScrollRect>();

        public bool MatchersComplete { get; private set; } = true;

        private void Awake()
        {
            instance = this;
        }

        public void ForceReevaluate(bool immediately)
        {
            MatchersComplete = false;
            if (immediately)
            {
                Evaluate();
            }
        }

        private void Update()
        {
            if (!MatchersComplete || matchers.Exists(matcher => matcher.normalizedPosition.y != leader.normalizedPosition.y))
            {
                Evaluate();
            }
        }

        private void Evaluate()
        {
            foreach (ScrollRect matcher in matchers)
            {
                matcher.normalizedPosition = new Vector2(matcher.normalizedPosition.x, leader.normalizedPosition.y);
            }
            MatchersComplete = true;
            if (OnAllMatchersComplete != null)
            {
                OnAllMatchersComplete.Invoke();
            }
        }
    }
}
