/*
 * Header text for a club slot, writing the club's name, brand and model in upper case on each
 * UpdateView call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Origin
{
    public class ClubHeaderItemView : MonoBehaviour
    {
        [SerializeField] private Text _clubName;
        [SerializeField] private Text _clubBrand;
        [SerializeField] private Text _clubModel;

        public void UpdateView(UserClub data)
        {
            _clubName.text = data.ClubName.ToUpper();
            _clubBrand.text = data.Brand.ToUpper();
            _clubModel.text = data.Model.ToUpper();
        }
    }
}
