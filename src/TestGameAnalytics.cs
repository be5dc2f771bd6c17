/*
 * Integration test that resolves the game analytics provider from the scene's Zenject container
 * and sends one event of each of four kinds: business, design, error and resource. The boolean
 * result of each SendEvent is checked with Assert, whose message names the event kind, and Pass
 * follows the last send.
 */
using System;
using Zaltanix.Core.Analytics;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using static IntegrationTest;

/// <summary>
/// The test must finish within two seconds.
/// </summary>
[DynamicTestAttribute("TestAnalyticsController")]
[Timeout(2f)]
public class TestGameAnalytics : MonoBehaviour
{
    private GameAnalyticsProvider _analyticsProvider;

    private void Start()
    {
        DoTest();
    }

    public void DoTest()
    {
        SceneContext scene = UnityEngine.Object.FindObjectOfType<SceneContext>();
        DiContainer container = scene.Container;

        _analyticsProvider = container.Resolve<GameAnalyticsProvider>();

        Assert(_analyticsProvider.SendEvent(new BusinessEvent("test_item", "1234", 1.0f, "1", "Gems", "receipt_01")), "Business event failed");

        var categories = new List<string>() { "CATEGORY_A", "CATEGORY_B" };
        // The design event is built with a null second argument and two categories.
        Assert(_analyticsProvider.SendEvent(new DesignEvent("design_event", null, categories, 0.0f)), "Design event failed");

        Assert(_analyticsProvider.SendEvent(new ErrorEvent("info_event", ErrorEvent.ESeverity.Info, "Info message")), "Error event failed");

        Assert(_analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Addition, "pack", "gems_pack_01", 10, "gems")), "Resource event failed");

        Pass();
    }
}
