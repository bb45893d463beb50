/*
 * Button that reports its own current label text through OnClick when it is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ClubModelVariantButton : MonoBehaviour {
    [SerializeField] private Text _btnText;
    public Action<string> OnClick;

    private void Start() {
        GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

    public void SetButtonText(string text) {
        _btnText.text = text;
    }

    private void OnButtonClick() {
        OnClick?.Invoke(_btnText.text);
    }
}
