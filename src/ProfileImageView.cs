/*
 * Paints every image in _coloredImages with one colour, which callers pass as a user's profile
 * colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileImageView : MonoBehaviour
{
    [SerializeField]
    private List<Image> _coloredImages;

    public void UpdateView(Color color)
    {
        foreach (var item in _coloredImages)
        {
			item.color = color;
        }
    }
}
