// Stand-in of UnityEngine.UI.Dropdown (Unity engine stand-in).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private Text m_CaptionText;
        private readonly List<OptionData> optionList = new List<OptionData>();
        private int current;
        private DropdownEvent changed = new DropdownEvent();

        public Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; }
        }

        public List<OptionData> options => optionList;

        public DropdownEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }

        public int value
        {
            get { return current; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool sendCallback)
        {
            if (input == current || optionList.Count == 0)
                return;
            current = Math.Clamp(input, 0, optionList.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                changed.Invoke(current);
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // Only the caption text is refreshed here; Unity also updates the caption image.
            OptionData data = optionList.Count > 0 ? optionList[Math.Clamp(current, 0, optionList.Count - 1)] : null;
            if (m_CaptionText != null)
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
        }

        public void AddOptions(List<OptionData> options)
        {
            optionList.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
                optionList.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            optionList.Clear();
            current = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Empty in this stub, which shows no option list; Unity's Hide closes the open list.
        /// </summary>
        public void Hide()
        {
        }
    }
}
