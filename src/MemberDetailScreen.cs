/*
 * Fills a member detail screen each time it is enabled, using the MemberCard placed in
 * ObjectHolder.Object. The member's photo comes from a file cache or a download, and the shown
 * texture is destroyed on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;

public class MemberDetailScreen : MonoBehaviour {

    [SerializeField]
    RawImage Image;
    [SerializeField]
    Text Name;
    [SerializeField]
    Text Information;

    void OnEnable() {
        // ObjectHolder.Object has to hold a MemberCard before this screen is enabled; anything
        // else makes the cast throw.
        MemberCard memberCard = (MemberCard)ObjectHolder.Object;
        Name.text = memberCard.Data["HoTen"].ToString();
        Information.text = "\n" + (memberCard.Data["ThongTinTV"] == null ? string.Empty : memberCard.Data["ThongTinTV"].ToString());
        StartCoroutine(ImageLoad(memberCard.Data["HinhAnhTV"] == null ? null : memberCard.Data["HinhAnhTV"].ToString()));
    }

    IEnumerator ImageLoad(string urlImage)
    {
        // The cache file name is the URL with every '/' turned into '_', in persistentDataPath.
        string FilePath = Application.persistentDataPath + "/" + (urlImage == null ? string.Empty : urlImage.Replace('/','_'));
        // With no URL the path names the cache folder itself, which File.Exists reports as false;
        // the download branch is skipped too, so the old image stays.
        if (File.Exists(FilePath))
        {
            byte[] ImageData = File.ReadAllBytes(FilePath);
            Texture2D FileImage = new Texture2D(0, 0);
            if (FileImage.LoadImage(ImageData))
            {
                Image.texture = FileImage;
                Image.rectTransform.sizeDelta = new Vector2(Image.texture.width, Image.texture.height);
            }
        }
        else if (urlImage != null)
        {
            WWW ImageDownloader = new WWW(WebServiceURL.ImageSourceURL + urlImage);
            yield return ImageDownloader;
            if (ImageDownloader.size > 0)
            {
                Texture2D tex = ImageDownloader.texture;
                Image.texture = tex;
                File.WriteAllBytes(FilePath, tex.EncodeToJPG());
                Destroy(ImageDownloader.texture);
                Image.rectTransform.sizeDelta = new Vector2(Image.texture.width,Image.texture.height);
            }
        }
    }

    void OnDisable()
    {
        Destroy(Image.texture);
    }


}
