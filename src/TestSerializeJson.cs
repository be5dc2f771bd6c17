/*
 * Serializes the model built by CreateModel with IJsonSystem and passes only if the output equals
 * SERIALIZED_JSON character for character. CreateModel is also used by the populate test, and its
 * values match what IsSameJsonModel expects.
 */
using zaltanix;
using zaltanix.json;
using System.Collections.Generic;
using Zenject;
using UnityEngine;

[IntegrationTest.DynamicTest("TestJson")]
[IntegrationTest.TimeoutAttribute(2)]
public class TestSerializeJson : MonoBehaviour
{
    public IJsonSystem jsonSystem;

    /// <summary>
    /// Plain string equality means field order, key quoting, number formatting such as 3.5 and the
    /// absence of whitespace all have to match this text.
    /// </summary>
    public const string SERIALIZED_JSON = "{\"value1\":1,\"value2\":\"hola que tal\",\"value3\":3.5,\"internalDictionary\":{\"0\":{\"otherValue1\":[0],\"otherValue2\":[\"adios0\"]},\"1\":{\"otherValue1\":[0,1],\"otherValue2\":[\"adios0\",\"adios1\"]},\"2\":{\"otherValue1\":[0,1,2],\"otherValue2\":[\"adios0\",\"adios1\",\"adios2\"]}}}";

    void Start()
    {
        DoTest();
    }

    public void DoTest()
    {
        SceneContext sceneContext = FindObjectOfType<SceneContext>();
        DiContainer container = sceneContext.Container;

        jsonSystem = container.Resolve<IJsonSystem>();

        TestJsonModel model = CreateModel();
        string json = jsonSystem.SerializeObject(model);
        if (json == SERIALIZED_JSON)
        {
            IntegrationTest.Pass();
        }
        else
        {
            IntegrationTest.Fail();
        }
    }

    public static TestJsonModel CreateModel()
    {
        TestJsonModel model = new TestJsonModel();
        model.value1 = 1;
        model.value2 = "hola que tal";
        model.value3 = 3.5f;
        model.internalDictionary = new Dictionary<int, TestJsonModel.TestJsonModelInternal>();
        for(int i=0;i < 3; i++)
        {
            TestJsonModel.TestJsonModelInternal internalModel = new TestJsonModel.TestJsonModelInternal();

            // Entry i gets i + 1 elements: i = 1 gives otherValue1 [0,1] and otherValue2
            // ["adios0","adios1"].
            int amount = i + 1;

            internalModel.otherValue1 = new int[amount];
            internalModel.otherValue2 = new string[amount];
            for (int j = 0; j < amount; j++)
            {
                internalModel.otherValue1[j] = j;
                internalModel.otherValue2[j] = "adios" + j;
            }

            // Add throws on a duplicate key; keys 0, 1 and 2 are each added once.
            model.internalDictionary.Add(i, internalModel);
        }

        return model;
    }
}
