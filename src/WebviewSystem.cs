/// <summary>
/// A lazily created singleton whose Start(string) opens WebviewPopup with the given address wrapped
/// in a WebviewPopupParam. The parameterless Start and Update do nothing.
/// </summary>
public class WebviewSystem
{
    public WebviewSystem()
    {

    }

    private static WebviewSystem m_Inst = null;

    public static WebviewSystem Instance
    {
        get
        {
            if (m_Inst == null)
            {
                m_Inst = new WebviewSystem();
            }
            return m_Inst;
        }
    }

    
    void Start()
    {

    }

    void Update()
    {

    }

    public void Start(string url)
    {
        WebviewPopupParam webParam = new WebviewPopupParam(url);
        UI.UIManager.inst.OpenPopup("WebviewPopup",webParam);
    }


}
