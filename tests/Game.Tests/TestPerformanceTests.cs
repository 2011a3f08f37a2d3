using System;
using UnityEngine;
using Xunit;

public class TestPerformanceTests : GameTest
{
    [Fact]
    public void KeysOneAndTwoSwapTheLabelFont()
    {
        LoadScene("TestPerformance");
        TestPerformance test = UnityEngine.Object.FindObjectOfType<TestPerformance>();

        Player("key Alpha2");
        Assert.Equal("FontB", test.testLabel.font.name);
        Assert.Contains("\"Font test\" font=FontB", Player("show TestPerformance"));

        Player("key Alpha1");
        Assert.Equal("FontA", test.testLabel.font.name);
    }

    [Fact]
    public void KeyTwoWithOneFontThrowsAndTheLabelKeepsItsFont()
    {
        LoadScene("TestPerformance");
        TestPerformance test = UnityEngine.Object.FindObjectOfType<TestPerformance>();
        test.test = new[] { new Font("Only") };

        Player("key Alpha1");
        Player("key Alpha2");

        Assert.IsType<IndexOutOfRangeException>(EngineLoop.LastException);
        Assert.Equal("Only", test.testLabel.font.name);
    }
}
