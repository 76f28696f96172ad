using System;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// A category tab: icon, name or count of new entries, and a selected state. The selected tab
    /// cannot be pressed; pressing another one reports its index. The tab is its own button, as
    /// ShopWindow.GetCategoryObject expects.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class TabItem : MonoBehaviour
    {
        private Button button;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text newCountText;
        [SerializeField]
        private GameObject selectedMark;

        private int index;
        private Action<int> onClick;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                if (onClick != null) onClick(index);
            });
        }

        public void Init(Sprite _icon, int _newCount, bool _selected, int _index, Action<int> _onClick)
        {
            Init(_icon, _selected, _index, _onClick);
            nameText.gameObject.SetActive(false);
            Reset(_selected, _newCount);
        }

        public void Init(Sprite _icon, string _name, bool _selected, int _index, Action<int> _onClick)
        {
            Init(_icon, _selected, _index, _onClick);
            nameText.gameObject.SetActive(true);
            nameText.text = Language.Get(_name);
            Reset(_selected, 0);
        }

        /// <summary>
        /// A count of zero hides the badge.
        /// </summary>
        public void Reset(bool _selected, int _newCount)
        {
            button.interactable = !_selected;
            selectedMark.SetActive(_selected);
            newCountText.gameObject.SetActive(_newCount > 0);
            newCountText.text = _newCount.ToString();
        }

        private void Init(Sprite _icon, bool _selected, int _index, Action<int> _onClick)
        {
            icon.sprite = _icon;
            index = _index;
            onClick = _onClick;
        }
    }
}
