using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The "TestPerformance" dev scene: a TestPerformance whose label's font keys 1 and 2 swap between two fonts.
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
        });
    }
}
