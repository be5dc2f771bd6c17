/*
 * Round-trips a model through IJsonSystem. The model from TestSerializeJson.CreateModel is
 * serialized, the JSON is populated into a new empty TestJsonModel, and IsSameJsonModel decides
 * pass or fail.
 */
using zaltanix;
using zaltanix.json;
using UnityEngine;
using Zenject;
using static TestDeserializeJson;

[IntegrationTest.DynamicTest("TestJson")]
[IntegrationTest.TimeoutAttribute(2)]
public class TestPopulateJson : MonoBehaviour
{
    public IJsonSystem jsonSystem;

    void Start()
    {
        DoTest();
    }

    public void DoTest()
    {
        SceneContext sceneContext = FindObjectOfType<SceneContext>();
        DiContainer container = sceneContext.Container;

        jsonSystem = container.Resolve<IJsonSystem>();

        TestJsonModel serializeModel = TestSerializeJson.CreateModel();

        string json = jsonSystem.SerializeObject(serializeModel);

        // PopulateObject fills an existing instance, so the target starts with default fields and
        // every value must come from the JSON.
        TestJsonModel model = new TestJsonModel();
        jsonSystem.PopulateObject(json, model);

        if (IsSameJsonModel(model))
        {
            IntegrationTest.Pass();
        }
        else
        {
            IntegrationTest.Fail();
        }
    }
}
