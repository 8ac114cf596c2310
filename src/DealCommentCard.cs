/*
 * Fills one comment row with a name, time and text from JSON, then fades in the member's picture
 * if the download returns data. Finally it removes this component while the row itself stays.
 */
using UnityEngine;
using System.Collections;
using MaterialUI;
using UnityEngine.UI;
using LitJson;

public class DealCommentCard : MonoBehaviour
{
    [SerializeField]
    private RawImage Image;
    [SerializeField]
    private Text Name;
    [SerializeField]
    private Text Date;
    [SerializeField]
    private Text Comment;

    public IEnumerator LoadData(JsonData Data)
    {
        //Text Handle
        yield return Name.text = Data["TenHienThi"] == null ? string.Empty : Data["TenHienThi"].ToString();
        yield return Date.text = Data["ThoiDiem"] == null ? string.Empty : Data["ThoiDiem"].ToString();
        // Only a present comment gets the trailing line break.
        yield return Comment.text = Data["GopY"] == null ? string.Empty : Data["GopY"].ToString() + "\n";
        //Image Handle

        if (Data["HinhAnhTV"] != null)
        {
            WWW ImageDownloader = new WWW(WebServiceURL.ImageSourceURL + Data["HinhAnhTV"]);

            yield return ImageDownloader;
            if (ImageDownloader.size > 0)
            {
                Image.texture = ImageDownloader.texture;
                while (Image.color.a < 1)
                {
                    Image.color += new Color(0, 0, 0, Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
            }

        }
        // Destroys only this component, not the row's GameObject.
        Destroy(this);

    }
}
