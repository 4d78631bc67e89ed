using UnityEngine;

public class ImageImporter : MonoBehaviour
{
    public delegate void OnImageImported(bool result, string imagePath);
    public OnImageImported ImportCallback;

    protected static ImageImporter ms_instance = null;
    public static ImageImporter Instance
    {
        get
        {
            if (ms_instance == null)
            {
                GameObject singleton = new GameObject("ImageImporter_Instance");
                DontDestroyOnLoad(singleton);
                ms_instance = singleton.AddComponent<ImageImporter>();
                ms_instance.init();
            }
            return ms_instance; 
        }
    }

    protected IPlatformImageImporter m_importer;
    
    protected void init()
    {
#if UNITY_ANDROID
        m_importer = gameObject.AddComponent<AndroidImageImporter>();
        if(m_importer != null)
        {
            m_importer.init(this);    
        }

#elif UNITY_IOS 
        m_importer = gameObject.AddComponent<IOSImageImporter>();
        if(m_importer != null)
        {
            m_importer.init(this);    
        }
#endif
    }

    public void nofityImageImportedResult(bool result, string imagePath)
    {
        if (ImportCallback != null)
        {
            ImportCallback(result, imagePath);
        }
    }

    protected bool checkPlatformSupport()
    {
        if (m_importer == null)
        {
            nofityImageImportedResult(false, string.Empty);
            return false;
        }

        return true;
    }
    
    public void requestPickImage(int requestWidth, int requestHeight, string url, string token)
    {
        if (!checkPlatformSupport())
        {
            return;
        }

        m_importer.requestPickImage(requestWidth, requestHeight, url, token);
    }
        
    public void requestCaptureImage(int requestWidth, int requestHeight, string url, string token)
    {
        if (!checkPlatformSupport())
        {
            return;
        }

        m_importer.requestCaptureImage(requestWidth, requestHeight, url, token);
    }
}
