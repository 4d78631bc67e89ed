/*
 * Lets the player pick or capture an image and upload it as their custom avatar. ImageImporter's
 * callback is attached only while the popup is shown; a successful import starts a coroutine that
 * resizes the image to 128x128, posts it with the session token and passes the parsed result to
 * OnUpLoadResult, which stores the new icon and closes the popup. While m_uploading is set,
 * closing and new requests are refused.
 */
using System.Collections;
using System.IO;
using System;
using UnityEngine;
using UI;
using DB;

public class UpLoadCustomIconPopup : Popup
{
    protected const int TEXTURE_WIDTH = 128;
    protected const int TEXTURE_HEIGHT = 128;

    /// <summary>
    /// True from a pick or capture request until the import fails or the upload coroutine finishes.
    /// </summary>
    protected bool m_uploading;

    protected const float TIME_OUT_TIME = 30.0f;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Paired with the removal in OnHide so the handler is attached only while the popup is
        // visible.
        ImageImporter.Instance.ImportCallback += OnImageImported;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ImageImporter.Instance.ImportCallback -= OnImageImported;
    }

    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        float incX = 1.0f / (float)targetWidth;
        float incY = 1.0f / (float)targetHeight;
        for (int y = 0; y < result.height; ++y)
        {
            for (int x = 0; x < result.width; ++x)
            {
                // Samples the source at the same relative position, so a 256-wide source scaled to
                // 128 reads source u 0.5 for target x 64, blending neighbouring pixels bilinearly.
                Color newColor = source.GetPixelBilinear((float)x / (float)result.width, (float)y / (float)result.height);
                result.SetPixel(x, y, newColor);
            }
        }
        result.Apply();
        return result;
    }

    protected byte[] ensureTextureSize(byte[] bytes)
    {
        byte[] realBytes = bytes;

        // LoadImage replaces the 1x1 placeholder size with the decoded image's dimensions.
        Texture2D sourceTexture = new Texture2D(1, 1);
        sourceTexture.LoadImage(bytes);

        // An image already 128x128 is returned as its original bytes and format; any other size is
        // resampled and re-encoded as JPEG.
        if (sourceTexture.width != TEXTURE_WIDTH || sourceTexture.height != TEXTURE_HEIGHT)
        {
            Texture2D scaledTexture = ScaleTexture(sourceTexture, TEXTURE_WIDTH, TEXTURE_HEIGHT);
            realBytes = scaledTexture.EncodeToJPG();
            UnityEngine.GameObject.Destroy(scaledTexture);
        }

        UnityEngine.GameObject.Destroy(sourceTexture);
        return realBytes;
    }

    protected IEnumerator uploadCoroutine(string imagePath)
    {
        if (GameEngine.IsReady())
        {
            UIManager.inst.ShowSystemBlocker("FullScreenWait", null);
        }

        byte[] bytes = System.IO.File.ReadAllBytes(imagePath);
        bytes = ensureTextureSize(bytes);

        DateTime startTime = DateTime.Now;

        WWWForm form = new WWWForm();
        form.AddField("token", NetApi.inst.Token);
        form.AddField("class", "Callback");
        form.AddField("method", "uploadIcon");

        form.AddBinaryData("icon", bytes);

        var www = new WWW(NetApi.inst.GetRootUrl(), form);

        double httpLatency = 0;
        int requestSize = form.data.Length;
        int responseSize = 0;
        // Polls each frame; after 30 seconds the loop gives up while the request is still pending,
        // which sends control to the error branch below.
        while (!www.isDone)
        {
            TimeSpan costTime = DateTime.Now - startTime;
            httpLatency = costTime.TotalSeconds;
            if (httpLatency > TIME_OUT_TIME)
            {
                break;
            }
            yield return null;
        }

        // Cleared before the result is handled so a failed upload lets the player retry or close.
        m_uploading = false;
        bool result = false;
        string icon = string.Empty;
        long icon_cd = 0;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            if (www.bytes != null)
            {
                responseSize = www.bytes.Length;
            }

            // Status stays "0" when the body is missing or is not a JSON object; otherwise it is
            // the ok value read from it, with only 1 counting as success and only then are icon
            // and icon_cd read.
            var status = "0";
            if (www.text != null)
            {
                Hashtable data = Utils.Json2Object(www.text, true) as Hashtable;
                if (data != null)
                {
                    int ok = 0;
                    if (DatabaseTools.UpdateData(data, "ok", ref ok))
                    {
                        result = ok == 1;
                        if (result)
                        {
                            DatabaseTools.UpdateData(data, "icon", ref icon);
                            DatabaseTools.UpdateData(data, "icon_cd", ref icon_cd);
                        }                        
                    }
                    status = ok.ToString();
                }
            }


            // Latency is measured in seconds and reported in milliseconds, e.g. 1.25 s becomes
            // 1250.
            NetWorkDetector.Instance.SaveRUMData("Callback:uploadIcon", NetApi.inst.GetRootUrl(), status, (int)(httpLatency * 1000), requestSize, responseSize);
        }
        else
        {
            D.error(string.Format("upload custom icon error, bytes count: {0},error : {1}", bytes.Length, string.IsNullOrEmpty(www.error) ? "unkonw" : www.error));
            NetWorkDetector.Instance.SaveRUMData("Callback:uploadIcon", NetApi.inst.GetRootUrl(), "fail", (int)(httpLatency * 1000), requestSize, responseSize);
        }

        OnUpLoadResult(result, icon, icon_cd);
        // The blocker is hidden under the same readiness check used to show it.
        if (GameEngine.IsReady())
        {
            UIManager.inst.HideSystemBlocker("FullScreenWait", null);
        }
    }

    protected void OnImageImported(bool result, string imagePath)
    {
        if (result && File.Exists(imagePath))
        {
            StartCoroutine(uploadCoroutine(imagePath));
        }
        else
        {
            // A failed or missing import clears the flag so the buttons respond again.
            m_uploading = false;
        }
    }

    protected void OnUpLoadResult(bool result, string icon, long icon_cd)
    {
        if (result)
        {
            PlayerData.inst.userData.Icon = icon;
            PlayerData.inst.userData.IconCd = icon_cd;
            UIManager.inst.ClosePopup(ID, null);
            if (UIManager.inst.publicHUD && UIManager.inst.publicHUD.heroMiniDlg)
            {
                UIManager.inst.publicHUD.heroMiniDlg.ForceRefresh();
            }
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("toast_avatar_upload_success", true), null, 4f, true);
        }
        else
        {
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("toast_avatar_upload_fail", true), null, 4f, true);
        }
    }

    public void OnButtonCloseClicked()
    {
        // Closing is ignored while a pick, capture or upload is in progress.
        if (!m_uploading)
        {
            UIManager.inst.ClosePopup(ID, null);
        }
    }

    public void OnPickImageClicked()
    {
        if (m_uploading)
        {
            return;
        }
        m_uploading = true;

        ImageImporter.Instance.requestPickImage(TEXTURE_WIDTH, TEXTURE_HEIGHT,
                  NetApi.inst.GetRootUrl(), NetApi.inst.Token);
    }

    public void OnCaptureImageClicked()
    {
        if (m_uploading)
        {
            return;
        }
        m_uploading = true;

        ImageImporter.Instance.requestCaptureImage(TEXTURE_WIDTH, TEXTURE_HEIGHT,
                  NetApi.inst.GetRootUrl(), NetApi.inst.Token);
    }
}
