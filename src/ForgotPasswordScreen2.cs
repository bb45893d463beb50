/*
 * Exposes one Text field, PasswordSentLabel, for other code to set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgotPasswordScreen2 : MonoBehaviour
{
    public Text PasswordSentLabel;
}
