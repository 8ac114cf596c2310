/*
 * Fills each text with the localized message for its matching key once, then removes this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageChanger : MonoBehaviour
{
    [SerializeField]
    Text[] texts;
    [SerializeField]
    string[] keys;

    void Start()
    {
        for (int i = keys.Length, j = 0; j < i; ++j)
        {
            texts[j].text = MsgManager.getUIMSG(keys[j]);
        }
        Destroy(this);
    }
}
