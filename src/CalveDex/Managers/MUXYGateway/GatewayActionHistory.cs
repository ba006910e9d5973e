using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace NayaSoft.NoxCodex
{
    /// <summary>
    /// The HUD feed of what the stream's viewers did through Muxy (GatewayManager.OnAction): the newest line on top, in the
    /// colour of the action's impact, at most <see cref="_maxEntries"/> lines, each removed after its display time. The
    /// group is shown while it holds a line.
    /// </summary>
    public class GatewayActionHistory : MonoBehaviour
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private GameObject _historyGroup;
        [SerializeField] private Transform _entriesContainer;

        [Header("Asset Dependencies")]
        [SerializeField] private TextMeshProUGUI _entryPrefab;

        [Header("Settings")]
        [SerializeField] private int _maxEntries = 5;
        [SerializeField] private float _entryDisplayTime = 8f;

        // Oldest first.
        private readonly List<HistoryEntry> _entries = new List<HistoryEntry>();

        private void Update()
        {
            if (_entries.Count == 0)
            {
                return;
            }

            // Viewers act in real time, paused game or not.
            while (_entries.Count > 0 && Time.unscaledTime >= _entries[0].ExpireTime)
            {
                RemoveOldestEntry();
            }

            if (_entries.Count == 0)
            {
                _historyGroup.SetActive(false);
            }
        }

        public void AddToHistory(string actionDescription, Color textColor)
        {
            _historyGroup.SetActive(true);

            TextMeshProUGUI entryText = Instantiate(_entryPrefab, _entriesContainer);
            entryText.text = actionDescription;
            entryText.color = textColor;
            entryText.transform.SetAsFirstSibling();

            _entries.Add(new HistoryEntry(entryText, Time.unscaledTime + _entryDisplayTime));

            while (_entries.Count > _maxEntries)
            {
                RemoveOldestEntry();
            }
        }

        /// <summary>Clears the feed and hides it (the HUD going away).</summary>
        public void DeactivateHistoryGroup()
        {
            foreach (HistoryEntry entry in _entries)
            {
                if (entry.Text != null)
                {
                    Destroy(entry.Text.gameObject);
                }
            }

            _entries.Clear();

            // The group may already be gone with its scene.
            if (_historyGroup != null)
            {
                _historyGroup.SetActive(false);
            }
        }

        private void RemoveOldestEntry()
        {
            HistoryEntry oldest = _entries[0];
            _entries.RemoveAt(0);

            if (oldest.Text != null)
            {
                Destroy(oldest.Text.gameObject);
            }
        }

        private readonly struct HistoryEntry
        {
            public TextMeshProUGUI Text { get; }
            public float ExpireTime { get; }

            public HistoryEntry(TextMeshProUGUI text, float expireTime)
            {
                Text = text;
                ExpireTime = expireTime;
            }
        }
    }
}
