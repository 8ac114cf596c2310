/*
 * Shows one news item as a card. Start fills the title and body from Data; each enable loads the
 * item's image from a file cache or downloads it and fades it in. Each disable frees a texture the
 * card loaded, and a click opens the item's web link.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;

public class NewsCard : MonoBehaviour {

    [SerializeField]
    RawImage Image;
    [SerializeField]
    Text Subject;
    [SerializeField]
    Text Content;
    /// <summary>
    /// True only after this card put its own texture into Image, so OnDisable does not destroy the
    /// prefab's texture.
    /// </summary>
    bool isImageLoaded;

    public JsonData Data { get; set; }

    void OnEnable() {
        StartCoroutine(ImageLoader());
    }

    void OnDisable() {
        if (isImageLoaded) {
            Destroy(Image.texture);
            isImageLoaded = false;
        }
    }

    // Use this for initialization
    void Start () {
        Subject.text = Data["TuaDeTin"] == null ? string.Empty : Data["TuaDeTin"].ToString();
        Content.text = Data["NoiDungTin"] == null ? string.Empty : Data["NoiDungTin"].ToString();
    }

     IEnumerator ImageLoader()
    {
        // OnEnable of an active instance runs inside Instantiate, before CreateCard sets Data;
        // waiting a frame lets Data arrive first.
        yield return new WaitForEndOfFrame();
        string[] Str = (Data["HinhAnhTT"] == null ? string.Empty : Data["HinhAnhTT"].ToString()).Split('/');
        // The cache file is named after the URL's last segment, so images whose URLs end in the
        // same name share one file.
        string FileName = Str[Str.Length - 1];
        string FilePath = Application.persistentDataPath + "/" + FileName;
        if (File.Exists(FilePath))
        {
            byte[] ImageData = File.ReadAllBytes(FilePath);
            Texture2D FileImage = new Texture2D(0, 0);
            if (FileImage.LoadImage(ImageData))
            {
                Image.texture = FileImage;
                Image.color = Image.color + new Color(0, 0, 0, 1);
                isImageLoaded = true;
            }
        }
        else if (Data["HinhAnhTT"] != null)
        {
            WWW ImageDownloader = new WWW(Data["HinhAnhTT"].ToString());
            yield return ImageDownloader;
            if (ImageDownloader.size > 0)
            {
                Texture2D tex = ImageDownloader.texture;
                Image.texture = tex;
                File.WriteAllBytes(FilePath, tex.EncodeToJPG());
                // Alpha rises by the frame time each frame, so a fade from 0 takes about one
                // second at any frame rate, roughly 60 frames at 60 fps.
                while (Image.color.a < 1)
                {
                    Image.color += new Color(0, 0, 0, Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
                isImageLoaded = true;
            }
        }
    }

    public void NewsClick() {
        Application.OpenURL(Data["LinkWeb"].ToString());
    }
}
