/*
 * Pairs a sender name with a megaphone message, and counts as empty when either part is null.
 */
using UnityEngine;

public class MegaphoneContent
{
    public MegaphoneContent(string userName, string message)
    {
        UserName = userName;
        Content = message;
    }

    public string UserName { get; set; }
    public string Content { get; set; }

    public bool IsEmpty()
    {
        return this.UserName == null || this.Content == null;
    }
}
