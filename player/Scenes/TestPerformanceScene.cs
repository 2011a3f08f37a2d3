using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The "TestPerformance" dev scene: a TestPerformance whose label's font keys 1 and 2 swap between two fonts,
/// and "DevTools" (missing-audio check, revision log button, the empty dev components).
/// </summary>
public static class TestPerformanceScene
{
    public static void Register()
    {
        SceneManager.RegisterScene("TestPerformance", () =>
        {
            TestPerformance test = Placeholder.Make<TestPerformance>("TestPerformance");
            test.testLabel.text = "Font test";
            test.test = new[] { new Font("FontA"), new Font("FontB") };

            // The other dev tools: the missing-audio check (runs on start), the revision log popup's button and
            // the game's empty dev components.
            Transform dev = new GameObject("DevTools").transform;
            foreach (Type tool in new[] { typeof(CheckMissingAudio), typeof(CheckPoolData), typeof(CroppedSprite), typeof(SaveLocalTable), typeof(AVITutorialMain) })
                Placeholder.Make(tool, tool.Name, dev);
            Placeholder.Make<Button>("ButtonRevisionLog", dev).onClick.AddListener(OpenRevisionLog);
        });
    }

    static void OpenRevisionLog()
    {
        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupDebugRevisionLog);
    }
}
