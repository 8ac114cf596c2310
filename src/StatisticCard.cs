/*
 * Fills a card with the shop name, address and formatted fee, then downloads the shop logo and
 * fades it in. ContentFrame is created once and kept across enables. ContentLoader continues that
 * same iterator, so a card disabled partway resumes where it stopped. Once it has finished,
 * enabling the card again does nothing.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using MaterialUI;
using LitJson;

public class StatisticCard : MonoBehaviour {

	public JsonData StatisticCardData { get; set; }

	[SerializeField]
	RawImage Logo;
	[SerializeField]
	Text ShopName;
	[SerializeField]
	Text Address;
	[SerializeField]
	Text Fee;

	IEnumerator ContentFrame;

	IEnumerator ContentFrameFunc(){

		// A null name or address shows as empty text.
		var shopName = (StatisticCardData ["TenShop"] != null) ? StatisticCardData ["TenShop"].ToString() : string.Empty;
		ShopName.text = shopName;
		yield return shopName;

		var address = (StatisticCardData ["DiaChi"] != null) ? StatisticCardData ["DiaChi"].ToString() : string.Empty;
		Address.text = address;
		yield return address;

		var fee = string.Format ("{0:#,##0 VNĐ;(#,##0 VNĐ);''}", Convert.ToInt64(StatisticCardData ["Fee"].ToString()));
		Fee.text = fee;
		yield return fee;

		if (StatisticCardData ["LogoTron"] != null) {
			WWW logoImageDownloader = new WWW (WebServiceURL.ImageSourceURL + StatisticCardData ["LogoTron"]);
			yield return logoImageDownloader;
			// The texture is applied only when the download returned data.
			if (logoImageDownloader.size > 0) {
				Logo.texture = logoImageDownloader.texture;
				// Alpha rises by the frame time each frame, so the fade takes about one second.
				while (Logo.color.a < 1f) {
					Logo.color += new Color (0f, 0f, 0f, Time.deltaTime);
					yield return new WaitForEndOfFrame ();
				}
			}
		}
	}

	IEnumerator ContentLoader(){
		yield return new WaitForEndOfFrame ();
		yield return ContentFrame;
	}

	void OnEnable () {
		if (ContentFrame == null)
			ContentFrame = ContentFrameFunc ();
		StartCoroutine (ContentLoader ());
	}
}
