/*
 * Shows one member's name, position, company, club and membership level from its JSON Data. It
 * loads the avatar whenever the card is enabled. The avatar is read from a file cache in
 * persistent storage, or downloaded, passed through TextureScale.Point at 256×256, and saved
 * there. The texture is destroyed on disable, but both enable and disable skip their work for the
 * card stored in ObjectHolder.Object, so the card handed on by CardClick keeps its texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MaterialUI;
using JsonData = LitJson.JsonData;

public class MemberCard : MonoBehaviour
{
    public RawImage Image;
    [SerializeField]
    Text Name;
    [SerializeField]
    Text InfoGroupLeft;
    [SerializeField]
    Text InfoGroupRight;
    bool isAllLoaded;

    public JsonData Data { get; set; }
    ScreenView screenView;

    // Tải hình thành viên
    IEnumerator ImageLoad()
    {
        yield return new WaitForEndOfFrame();
        // The "_avatar" suffix keeps these files apart from event images with the same path. For
        // example, "tv/a.png" is saved as "tv_a.png_avatar".
        string FilePath = Application.persistentDataPath + "/" + (Data["HinhAnhTV"] == null ? string.Empty : Data["HinhAnhTV"].ToString()).Replace("/", "_") + "_avatar";

        if (System.IO.File.Exists(FilePath))
        {
            byte[] ImageData = System.IO.File.ReadAllBytes(FilePath);
            Texture2D FileImage = new Texture2D(0, 0);

            if (FileImage.LoadImage(ImageData))
            {
                Image.texture = FileImage;
                // An image from the file cache is set to full opacity at once instead of fading.
                Image.color += new Color(0, 0, 0, 1);
            }
        }
        else if (Data["HinhAnhTV"] != null)
        {
            WWW ImageDownloader = new WWW(WebServiceURL.ImageSourceURL + Data["HinhAnhTV"]);
            yield return ImageDownloader;

            if (ImageDownloader.size > 0)
            {
                Texture2D tex = ImageDownloader.texture;
                TextureScale.Point(tex, 256, 256);

                Image.texture = tex;

                System.IO.File.WriteAllBytes(FilePath, tex.EncodeToJPG());
                Destroy(ImageDownloader.texture);

                // Fades in from the Image's current alpha, adding Time.deltaTime each frame.
                while (Image.color.a < 1)
                {
                    Image.color += new Color(0, 0, 0, Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }

    void OnEnable()
    {
        if (ObjectHolder.Object != this)
        {
            StartCoroutine(ImageLoad());
        }
    }

    void OnDisable()
    {
        if (ObjectHolder.Object != this)
        {
            // Destroys whatever texture is shown, including one read from the file cache, so the
            // next enable loads it again.
            Destroy(Image.texture);
        }
    }

    void Start()
    {
        screenView = GameObject.FindGameObjectWithTag("MainScreenView").GetComponent<ScreenView>();

        Name.text           = Data["HoTen"] == null ?
            string.Empty : Data["HoTen"].ToString();
        InfoGroupLeft.text  = (Data["ChucVu"] == null ?     string.Empty : Data["ChucVu"].ToString()) +
                                " - " +
                              (Data["CongTy"] == null ?     string.Empty : Data["CongTy"].ToString());
        // The line break is added only when CLB is present. Without a club, the level text has no
        // line before it.
        InfoGroupRight.text = Data["CLB"] == null ?         string.Empty : Data["CLB"].ToString() + "\n";

        string LoaiTV = Data["LoaiTV"] == null ? string.Empty : Data["LoaiTV"].ToString();
        // Missing LoaiTV values, or values outside -1 to 5, add nothing.
        switch (LoaiTV)
        {
            case "-1":
                InfoGroupRight.text += "Không là thành viên";
                break;
            case "0":
                InfoGroupRight.text += "Đang xem xét";
                break;
            case "1":
                InfoGroupRight.text += "Thành viên";
                break;
            case "2":
                InfoGroupRight.text += "Ban chủ nhiệm";
                break;
            case "3":
                InfoGroupRight.text += "Trưởng CLB";
                break;
            case "4":
                InfoGroupRight.text += "Phó chủ tịch";
                break;
            case "5":
                InfoGroupRight.text += "Chủ tịch";
                break;
        }
    }

    // Khi chọn thẻ thành viên
    public void CardClick()
    {
        // Stored before the transition, so this card's enable and disable skip the texture work
        // while it is the held object.
        ObjectHolder.Object = this;
        screenView.Transition("MemberDetailScreen");
    }
}
