/*
 * Launches a native Android activity that picks or captures an image, and passes its result back
 * into Unity. ImageImporter calls init once, which caches the current Unity activity and this
 * GameObject's name. Each request method stores its parameters in fields, then posts runOnUiThread
 * to the Android UI thread. There an explicit Intent carrying those values as extras starts the
 * activity. The extras also name the GameObject and method to call back, and OnImageImported
 * forwards the path to ImageImporter, treating a null or empty path as failure.
 */
using UnityEngine;

public class AndroidImageImporter : MonoBehaviour, IPlatformImageImporter
{
    private const string ClassName_Intent = "android.content.Intent";
    private const string ClassName_ComponentName = "android.content.ComponentName";
    private const string ClassName_ImageImporterPackage = "com.ixnelix.kingofavalon";
    private const string ClassName_ImageImporterActivity = "com.ixnelix.kingofavalon.ImageImportActivity";

    protected ImageImporter m_imageImporter;
    protected int m_requestType;
    protected int m_requestWidth;
    protected int m_requestHeight;
    protected string m_callbackReceiverName;
    protected string m_url;
    protected string m_token;
    AndroidJavaClass m_unityPlayerClass;
    AndroidJavaObject m_unityActivity;

    /// <summary>
    /// Called by name from the native side through the "gameobject" and "function" extras. The
    /// Unity bool check skips forwarding when the importer was never set or has been destroyed.
    /// </summary>
    private void OnImageImported(string imagePath)
    {
        if(m_imageImporter)
        {
            m_imageImporter.nofityImageImportedResult(!string.IsNullOrEmpty(imagePath), imagePath);
        }
    }

    public void init(ImageImporter imageImporter)
    {
        m_imageImporter = imageImporter;
        m_unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        m_unityActivity = m_unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        // The native activity finds the receiver by this name, so renaming the GameObject after
        // init would send results to a name that no longer exists.
        m_callbackReceiverName = gameObject.name;
    }
    
    public void requestPickImage(int requestWidth, int requestHeight, string url, string token)
    {
        m_requestWidth = requestWidth;
        m_requestHeight = requestHeight;
        // The activity reads the "type" extra: pick requests send 1 and capture requests send 0.
        m_requestType = 1;
        m_url = url;
        m_token = token;
        // The runnable reads the fields when it runs rather than when it is posted, so they must
        // all be assigned before this call.
        m_unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(runOnUiThread));
    }
        
    public void requestCaptureImage(int requestWidth, int requestHeight, string url, string token)
    {
        m_requestWidth = requestWidth;
        m_requestHeight = requestHeight;
        m_requestType = 0;
        m_url = url;
        m_token = token;
        m_unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(runOnUiThread));
    }

    protected void runOnUiThread()
    {
        AndroidJavaObject javaIntent = new AndroidJavaObject(ClassName_Intent);
        string packageName = m_unityActivity.Call<string>("getPackageName");
        // The component pairs this app's own package name with the activity class, so the activity
        // has to be installed inside this application.
        AndroidJavaObject javaComponent = new AndroidJavaObject(ClassName_ComponentName, packageName, ClassName_ImageImporterActivity);
        javaIntent.Call<AndroidJavaObject>("setComponent", javaComponent);
        javaIntent.Call<AndroidJavaObject>("putExtra", "type", m_requestType);
        javaIntent.Call<AndroidJavaObject>("putExtra", "width", m_requestWidth);
        javaIntent.Call<AndroidJavaObject>("putExtra", "height", m_requestHeight);
        javaIntent.Call<AndroidJavaObject>("putExtra", "gameobject", m_callbackReceiverName);
        // Must match the private callback method's name above, or the result never reaches Unity.
        javaIntent.Call<AndroidJavaObject>("putExtra", "function", "OnImageImported");
        javaIntent.Call<AndroidJavaObject>("putExtra", "url", m_url);
        javaIntent.Call<AndroidJavaObject>("putExtra", "token", m_token);
        m_unityActivity.Call("startActivity", javaIntent);
    }
}
