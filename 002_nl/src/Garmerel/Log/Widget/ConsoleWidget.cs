using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garmerel.Log.Widget
{
    /// <summary>
    /// HUD console: every log message received becomes a coloured row under the content transform.
    /// </summary>
    public class ConsoleWidget : HUDWidget
    {
        /// <summary>
        /// Row colours per console type; Assert and Exception use Error.
        /// </summary>
        [Serializable]
        public class OutputColor
        {
            public Color Log = Color.white;
            public Color Warning = Color.yellow;
            public Color Error = Color.red;
        }

        [SerializeField]
        OutputColor _outputColor = new OutputColor();

        [SerializeField]
        ConsoleItemView _itemPrefab;

        [SerializeField]
        Transform _content;

        readonly List<ConsoleItem> _pending = new List<ConsoleItem>();

        public override void Initialize()
        {
            Application.logMessageReceived += OnLogMessageReceived;
        }

        void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            _pending.Add(new ConsoleItem(condition, stackTrace, (EConsoleType)type, _outputColor));
        }

        /// <summary>
        /// Adds a row for each message received since the last frame, in arrival order.
        /// </summary>
        public override void Draw()
        {
            for (int i = 0; i < _pending.Count; i++)
            {
                ConsoleItemView view = Instantiate(_itemPrefab, _content);
                view.item = _pending[i];
                view.label.text = _pending[i].StripMessage;
                view.label.color = _pending[i].Color;
            }

            _pending.Clear();
        }

        public override void OnDismiss()
        {
            Application.logMessageReceived -= OnLogMessageReceived;
        }
    }
}
