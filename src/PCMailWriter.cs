/*
 * Converts the attachment path to backslashes and opens Windows Explorer with that file selected,
 * instead of sending mail.
 */
using System.Diagnostics;

public class PCMailWriter : IEmailSender
{
    public void SendMail(string toAddress, string subject, string body, string pathToAttach)
    {
        pathToAttach = pathToAttach.Replace("/", "\\");

        Process.Start("explorer.exe", "/select," + pathToAttach);
    }
}
