/*
 * Opens a fixed privacy-policy URL from any of several serialized buttons, with the click handler
 * attached only while the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace _NewScripts.Dashboard
{
	public class PrivacyPolicyPanel : MonoBehaviour
    {
        
	    [SerializeField] private Button[] _privacyPolicyButton;
	
	    private const string PrivacyPolicyURL = "https://policies.example";
	
	    private void OnEnable() {
		    _privacyPolicyButton.ForEach(x => x.onClick.AddListener(OpenPrivacyUrl));
	    }
	
	    /// <summary>
	    /// Removing the same handler on disable keeps each re-enable from stacking another
	    /// listener.
	    /// </summary>
	    private void OnDisable() {
		    _privacyPolicyButton.ForEach(x => x.onClick.RemoveListener(OpenPrivacyUrl));
	    }
		
	    private void OpenPrivacyUrl()
	    {
		    Application.OpenURL(PrivacyPolicyURL);
	    }

    }
}
