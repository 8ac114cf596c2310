/*
 * Each time the screen is enabled, shows the clicked deal's picture and name, taken from the
 * DealCard that CardClick stored in ObjectHolder.Object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DealContentLoader : MonoBehaviour
{
    [SerializeField]
    private RawImage DealImage;
    [SerializeField]
    private Text DealName;

    private void OnEnable()
    {
        DealCard Card = (DealCard)ObjectHolder.Object;
        this.DealImage.texture = Card.Image.texture;
        this.DealName.text = Card.Data["TenUuDai"] == null ? string.Empty : Card.Data["TenUuDai"].ToString();
    }
}
