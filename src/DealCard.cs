/*
 * Fills a deal card's text from its JSON Data and loads its logo and picture, reading each from a
 * file cached under the persistent data path or downloading and caching it. OnEnable starts
 * ContentLoader, which waits to the end of the frame and then runs the enumerator held in
 * ContentFrame. Data must therefore be assigned before the end of the frame in which the card is
 * enabled. Start fills the labels and discount tags, and isLoaded turns true only once both images
 * are in place. CardClick hands this card to the detail screen through ObjectHolder.Object.
 */
using System.Collections;
using System.Collections.Generic;
using MaterialUI;
using UnityEngine.UI;
using System;
using LitJson;
using UnityEngine;
using System.IO;

public class DealCard : MonoBehaviour
{

    public RawImage Logo;
    public RawImage Image;
    public Text Name;
    public Text Content;
    public Text CommendCount;
    public Text LikeCount;
    public Text VipDiscount;
    public GameObject[] DiscountTags;

    /// <summary>
    /// Read by DealCardManager.SliderChange to choose the cards whose picture can be shown in the
    /// slider.
    /// </summary>
    public bool isLoaded = false;

    public JsonData Data { get; set; }
    ScreenView screenView;
    /// <summary>
    /// Created once and kept across enables; ContentLoader runs whatever enumerator this holds when
    /// the card is enabled.
    /// </summary>
    private IEnumerator ContentFrame;
    //------------------------------- Unity Function
    void OnEnable()
    {
        if (ContentFrame == null)
        {
            ContentFrame = ContentFrameFunc();
        }
        StartCoroutine(ContentLoader());

    }

    // Use this for initialization
    void Start()
    {
        // Needs an object tagged MainScreenView that carries a ScreenView, which CardClick uses
        // for the transition.
        screenView = GameObject.FindGameObjectWithTag("MainScreenView").GetComponent<ScreenView>();
        Name.text = this.Data["TenUuDai"] == null ? string.Empty : this.Data["TenUuDai"].ToString();
        Content.text = this.Data["NoiDungChiTiet"] == null ? string.Empty : this.Data["NoiDungChiTiet"].ToString();
        CommendCount.text = this.Data["SoYKien"] == null ? string.Empty : this.Data["SoYKien"].ToString();
        LikeCount.text = this.Data["SoLike"] == null ? string.Empty : this.Data["SoLike"].ToString();
        VipDiscount.text = "Member Ralbevia Plus " + (this.Data["TyLeChietKhauThem"] == null ? string.Empty : this.Data["TyLeChietKhauThem"].ToString()) + "%";
        if (this.Data["TyLeChietKhau"] != null)
        {
            // Each comma-separated part goes to the tag at the same position, so Data needs no
            // more parts than DiscountTags has entries. For "10,0,5", tag 0 shows "10%", tag 1 is
            // left as it was, and tag 2 shows "5%".
            string[] arrDiscount = this.Data["TyLeChietKhau"].ToString().Split(new[] { ',' });
            for (int i = 0; i < arrDiscount.Length; i++)
            {
                if (arrDiscount[i] == "0")
                {
                    continue;
                }
                DiscountTags[i].GetComponentInChildren<Text>().text = arrDiscount[i] + "%";
                DiscountTags[i].SetActive(true);
            }
        }
    }

    //load image
    IEnumerator ContentFrameFunc()
    {
        bool isLogoLoaded = false;
        // Slashes in the image key become underscores so the key is a single file name; for
        // example, "a/b.png" is cached as "a_b.png" in the persistent data folder.
        string LogoPath = Application.persistentDataPath + "/" + (this.Data["LogoTron"] == null ? string.Empty : this.Data["LogoTron"].ToString()).Replace(@"/", @"_");
        if (!isLogoLoaded)
        {
            if (System.IO.File.Exists(LogoPath))
            {
                byte[] ImageData = System.IO.File.ReadAllBytes(LogoPath);
                Texture2D FileImage = new Texture2D(0, 0);

                if (FileImage.LoadImage(ImageData))
                {
                    this.Logo.texture = FileImage;
                    isLogoLoaded = true;
                }
                else
                {
                    // Puts a fresh enumerator in ContentFrame so the next OnEnable starts the load
                    // over; the current run still goes on to the picture.
                    ContentFrame = ContentFrameFunc();
                }
            }
            else if (this.Data["LogoTron"] != null)
            {
                WWW logoDownloader = new WWW(WebServiceURL.ImageSourceURL + this.Data["LogoTron"].ToString());
                yield return logoDownloader;
                if (logoDownloader.size > 0)
                {
                    Texture2D logo = logoDownloader.texture;
                    this.Logo.texture = logo;
                    // The downloaded texture is re-encoded as JPG bytes before caching, and later
                    // runs read it back through LoadImage.
                    System.IO.File.WriteAllBytes(LogoPath, logo.EncodeToJPG());
                    isLogoLoaded = true;
                }
                else
                {
                    ContentFrame = ContentFrameFunc();
                }
            }
        }
        bool isImageLoaded = false;
        string ImagePath = Application.persistentDataPath + "/" + (this.Data["HinhAnh"] == null ? string.Empty : this.Data["HinhAnh"].ToString()).Replace(@"/", @"_");
        if (!isImageLoaded)
        {
            if (System.IO.File.Exists(ImagePath))
            {
                byte[] ImageData = System.IO.File.ReadAllBytes(ImagePath);
                Texture2D FileImage = new Texture2D(0, 0);

                if (FileImage.LoadImage(ImageData))
                {
                    this.Image.texture = FileImage;
                    // A cached picture becomes fully opaque at once, while a downloaded one fades
                    // in below.
                    this.Image.color += new Color(0, 0, 0, 1);
                    isImageLoaded = true;
                }
                else
                {
                    ContentFrame = ContentFrameFunc();
                }
            }
            else if (this.Data["HinhAnh"] != null)
            {
                WWW ImageDownloader = new WWW(WebServiceURL.ImageSourceURL + this.Data["HinhAnh"].ToString());
                yield return ImageDownloader;
                if (ImageDownloader.size > 0)
                {
                    Texture2D image = ImageDownloader.texture;
                    this.Image.texture = image;
                    System.IO.File.WriteAllBytes(ImagePath, image.EncodeToJPG());
                    while (this.Image.color.a < 1)
                    {
                        // Alpha grows by the frame time each frame, so a fade from zero takes
                        // about one second.
                        this.Image.color += new Color(0, 0, 0, Time.deltaTime);
                        yield return new WaitForEndOfFrame();
                    }
                    isImageLoaded = true;
                }
                else
                {
                    ContentFrame = ContentFrameFunc();
                }
            }
        }

        // A missing key or a failed load leaves its flag false, so such a card never becomes
        // eligible for the slider.
        if (isLogoLoaded && isImageLoaded)
        {
            isLoaded = true;
        }
    }
    private IEnumerator ContentLoader()
    {
        yield return new WaitForEndOfFrame();
        yield return ContentFrame;
    }

    //
    public void CardClick()
    {
        //switch to DetailScreen
        ObjectHolder.Object = this;
        // The card is stored before the transition so that DealContentLoader and
        // DealCommentCardManager can read its Data and picture when their screen is enabled.
        screenView.Transition("DealDetailScreen");

    }

}
