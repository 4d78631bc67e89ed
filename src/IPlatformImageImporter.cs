/*
 * Platform image picker or camera capture, sized and sent with a URL and token after init.
 */
using UnityEngine;

public interface IPlatformImageImporter
{
    /// <summary>
    /// init must be called before a pick or capture request.
    /// </summary>
    void init(ImageImporter imageImporter);
    void requestPickImage(int requestWidth, int requestHeight, string url, string token);
    void requestCaptureImage(int requestWidth, int requestHeight, string url, string token);
}
