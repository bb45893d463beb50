// Stand-in of UnityEngine.UI.Modified.ModifiedDropdown, the project's modified copy of Dropdown (Unity engine stand-in).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI.Modified
{
    public class ModifiedDropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(string text, Sprite image, Color color)
            {
                this.text = text;
                this.image = image;
                this.color = color;
            }

            public string text { get; set; }

            public Sprite image { get; set; }

            public Color color { get; set; }
        }

        public class DropdownItem : MonoBehaviour
        {
            [SerializeField] private Text m_Text;
            [SerializeField] private Image m_Image;

            public Text text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Image image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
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
            set
            {
                if (value == current || optionList.Count == 0)
                    return;
                current = Math.Clamp(value, 0, optionList.Count - 1);
                RefreshShownValue();
                changed.Invoke(current);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        private void RefreshShownValue()
        {
            OptionData data = optionList.Count > 0 ? optionList[Math.Clamp(current, 0, optionList.Count - 1)] : null;
            if (m_CaptionText != null)
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
        }

        public void AddOptions(List<OptionData> options)
        {
            optionList.AddRange(options);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            optionList.Clear();
            current = 0;
            RefreshShownValue();
        }

        public void ChangeInteractivity(bool value)
        {
            interactable = value;
        }

        /// <summary>
        /// Empty in this stub, which never opens a list; Unity's Dropdown.Hide closes and destroys
        /// an open list.
        /// </summary>
        public void Hide()
        {
        }

        protected virtual DropdownItem AddItem(OptionData data, bool selected, DropdownItem itemTemplate, List<DropdownItem> items)
        {
            DropdownItem item = Instantiate(itemTemplate, itemTemplate.transform.parent);
            item.gameObject.SetActive(true);
            item.gameObject.name = "Item " + items.Count + (data.text != null ? ": " + data.text : "");
            if (item.text != null)
                item.text.text = data.text;
            if (item.image != null)
            {
                item.image.sprite = data.image;
                item.image.color = data.color;
                item.image.enabled = item.image.sprite != null;
            }
            items.Add(item);
            return item;
        }
    }
}
