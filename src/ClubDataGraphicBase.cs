/*
 * Shows one of five club graphics chosen by the club type string, mirrors it for left-handed
 * players and tilts it so its first child's starting angle is cancelled out. SetClub hides every
 * club, activates the matching one as _activeClub, then sets its scale and rotation. On first use,
 * the default angles of all five clubs are read from their first children and cached before this
 * class rotates anything.
 */
using UnityEngine;

public class ClubDataGraphicBase : MonoBehaviour
{
   [SerializeField] private Transform _driverClub = null;
   [SerializeField] private Transform _woodClub = null;
   [SerializeField] private Transform _hybridClub = null;
   [SerializeField] private Transform _ironClub = null;
   [SerializeField] private Transform _putterClub = null;
   
   /// <summary>
   /// The club picked by the last SetClub call; protected so derived graphics can work with it.
   /// </summary>
   protected Transform _activeClub;

   private float driverDefaultAngle = 0f;
   private float woodDefaultAngle = 0f;
   private float hybridDefaultAngle = 0f;
   private float ironDefaultAngle = 0f;
   private float putterDefaultAngle = 0f;

   private bool _isInited = false;
   
   /// <summary>
   /// Runs at most once. It stores each first child's world z angle, negated, so that rotating the
   /// parent by that amount cancels the child's starting tilt.
   /// </summary>
   private void Init()
   {
      if (_isInited)
         return;

      driverDefaultAngle = -_driverClub.GetChild(0).rotation.eulerAngles.z;
      woodDefaultAngle = -_woodClub.GetChild(0).rotation.eulerAngles.z;
      hybridDefaultAngle = -_hybridClub.GetChild(0).rotation.eulerAngles.z;
      ironDefaultAngle = -_ironClub.GetChild(0).rotation.eulerAngles.z;
      putterDefaultAngle = -_putterClub.GetChild(0).rotation.eulerAngles.z;
      
      _isInited = true;
   }

   public void SetClub(ClubInfo clubInfo, bool isLefty)
   {
      SetClubImage(clubInfo, isLefty);
   }

   private void SetClubImage(ClubInfo clubInfo,bool isLefty)
   {
      _driverClub.gameObject.SetActive(false);
      _woodClub.gameObject.SetActive(false);
      _hybridClub.gameObject.SetActive(false);
      _ironClub.gameObject.SetActive(false);
      _putterClub.gameObject.SetActive(false);
      
      // "Undefined" falls back to the driver graphic, and all wedge types share the iron graphic.
      switch (clubInfo.ClubType)
      {
         case "Undefined":
         case "Driver":
            _activeClub = _driverClub;
            _driverClub.gameObject.SetActive(true);
            break;
         case "Wood":
            _activeClub = _woodClub;
            _woodClub.gameObject.SetActive(true);
            break;
         case "Hybrid":
            _activeClub = _hybridClub;
            _hybridClub.gameObject.SetActive(true);
            break;
         case "Iron":
         case "Wedge":
         case "Sand Wedge":
            _activeClub = _ironClub;
            _ironClub.gameObject.SetActive(true);
            break;
         case "Putter":
            _activeClub = _putterClub;
            _putterClub.gameObject.SetActive(true);
            break;
      }
      
      // A scale of -1 on x mirrors the graphic for a lefty.
      _activeClub.localScale = new Vector3(isLefty ? -1 : 1, 1, 1);
      // Example: a child at 30° gives a default of -30, so the parent gets -30 for a right-hander
      // and +30 for a lefty.
      _activeClub.localRotation = Quaternion.Euler(0, 0, isLefty ? GetDefaultClubRotation() * -1 : GetDefaultClubRotation());
   }

   /// <summary>
   /// Matches _activeClub against each club by reference and returns that club's cached angle, or 0
   /// if none match.
   /// </summary>
   private float GetDefaultClubRotation()
   {
      if (!_isInited)
         Init();
      
      if (_activeClub == _driverClub)
         return driverDefaultAngle;
      
      if (_activeClub == _woodClub)
         return woodDefaultAngle;
      
      if (_activeClub == _hybridClub)
         return hybridDefaultAngle;
      
      if (_activeClub == _ironClub)
         return ironDefaultAngle;
      
      if (_activeClub == _putterClub)
         return putterDefaultAngle;
      
      return 0f;
   }
}
