/*
 * Asks the resolved geo-IP service to localize the current connection and passes the test when the
 * returned country code is anything other than "ND". It fails on "ND" or when the error callback
 * runs.
 */
using UnityEngine;
using static IntegrationTest;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using Zaltanix.Kernel;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase;
using System;
using Zenject;
using zaltanix.corebase.user;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestGeoIp : MonoBehaviour
{
    public ICallGeoIp webEngine;

    void Start()
    {
        gameObject.AddComponent<ZenjectBinding>();
        DoTest();
    }

    public void DoTest()
    {
        var scene = UnityEngine.Object.FindObjectOfType<SceneContext>();
        var container = scene.Container;
        webEngine = container.Resolve<ICallGeoIp>();

        webEngine.Localize((zaltanix.coreserver.calls.GeoIpResult geoData)=>
        {
            // Only the exact string "ND" fails; a null or empty code still passes because the test
            // is plain inequality.
            if (geoData.geoplugin_countryCode != "ND")
            {
                Pass();                                                                               
            }
            else
            {
                Fail();
            }
        },()=>{Fail();});             
    }    
}
