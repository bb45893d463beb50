/*
 * SendMail sends nothing; it only logs the attachment path and its file name.
 */
using UnityEngine;

public class EtceteraMailWriter : IEmailSender 
{
	public void SendMail(string toAddress, string subject, string body, string pathToAttach)
	{
		// Takes the text after the last '/', so "a/b.txt" gives "b.txt"; with no slash, the whole
		// path is used.
		string attachmentName = pathToAttach.Substring(pathToAttach.LastIndexOf('/') + 1);
		Debug.Log(pathToAttach);
		Debug.Log(attachmentName);
	}

}
