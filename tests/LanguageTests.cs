/*
 * Builds an inactive object with a LanguageChanger, sets its private texts and keys fields through
 * Scene.Set, then activates it and runs one frame. The labels must then hold the English strings
 * for their keys, and the component must be gone from the object. Setting the fields before
 * activation lets the component start with them already in place.
 */
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void LabelsComeFromMsgManagerInTheSavedLanguageOnTheFirstFrame()
    {
        GlobalVariable.LanguageCode = "en";
        var root = new GameObject("Labels");
        root.SetActive(false);
        var title = new GameObject("Title");
        title.transform.SetParent(root.transform);
        var login = new GameObject("Login");
        login.transform.SetParent(root.transform);
        var changer = root.AddComponent<LanguageChanger>();
        Scene.Set(changer, "texts", new[] { title.AddComponent<Text>(), login.AddComponent<Text>() });
        Scene.Set(changer, "keys", new[] { "#deal", "#login_bold" });
        root.SetActive(true);

        Host.RunFrame();

        Assert.Equal("DEAL", title.GetComponent<Text>().text);
        Assert.Equal("LOGIN", login.GetComponent<Text>().text);
        Assert.Null(root.GetComponent<LanguageChanger>());
        // Destroying the root and running one more frame removes it before the next test.
        Object.Destroy(root);
        Host.RunFrame();
    }
}
