/*
 * Checks that IJsonSystem, resolved from the scene's Zenject container, turns a fixed JSON literal
 * into a TestJsonModel with every value intact. DoTest runs once from Start and reports through
 * IntegrationTest.Pass or Fail. IsSameJsonModel holds the expected values and is reused by the
 * populate round-trip test. TestJsonModel is the shared shape: three scalars plus an int-keyed
 * dictionary of array pairs.
 */
using zaltanix;
using zaltanix.json;
using System.Collections.Generic;
using Zenject;
using UnityEngine;

[IntegrationTest.TimeoutAttribute(2)]
[IntegrationTest.DynamicTest("TestJson")]
public class TestDeserializeJson : MonoBehaviour
{
    public IJsonSystem jsonSystem;

    void Start()
    {
        DoTest();
    }

    public void DoTest()
    {
        // If the scene has no SceneContext this is null and the next line throws, so one must
        // exist before Start runs.
        SceneContext sceneContext = FindObjectOfType<SceneContext>();
        DiContainer container = sceneContext.Container;

        jsonSystem = container.Resolve<IJsonSystem>();

        // The dictionary keys arrive as JSON strings "0" to "2" while TestJsonModel uses int keys,
        // so deserialization must also convert the keys.
        string json = "{\"value1\":1,\"value2\":\"hola que tal\",\"value3\":3.5,\"internalDictionary\":{\"0\":{\"otherValue1\":[0],\"otherValue2\":[\"adios0\"]},\"1\":{\"otherValue1\":[0,1],\"otherValue2\":[\"adios0\",\"adios1\"]},\"2\":{\"otherValue1\":[0,1,2],\"otherValue2\":[\"adios0\",\"adios1\",\"adios2\"]}}}";
        TestJsonModel model = jsonSystem.DeserializeObject<TestJsonModel>(json);
        if (IsSameJsonModel(model))
        {
            IntegrationTest.Pass();
        }
        else
        {
            IntegrationTest.Fail();
        }
    }

    public static bool IsSameJsonModel(TestJsonModel model)
    {
        if (model.value1 != 1) return false;
        if (model.value2 != "hola que tal") return false;
        // 3.5 is exactly representable as a float, so exact equality is a valid check here.
        if (model.value3 != 3.5f) return false;

        if (model.internalDictionary.Count != 3) return false;
        for(int i=0;i< 3; i++)
        {
            if (!model.internalDictionary.ContainsKey(i)) return false;
            TestJsonModel.TestJsonModelInternal internalModel = model.internalDictionary[i];
            if (internalModel == null) return false;

            // Entry i holds i + 1 items: key 2 must hold otherValue1 [0,1,2] and otherValue2
            // ["adios0","adios1","adios2"].
            int amount = i + 1;

            if (internalModel.otherValue1.Length != amount) return false;
            if (internalModel.otherValue2.Length != amount) return false;
            for(int j=0;j< amount; j++)
            {
                if (internalModel.otherValue1[j] != j) return false;
                if (internalModel.otherValue2[j] != "adios" + j) return false;
            }
        }

        return true;
    }
}

public class TestJsonModel
{
    public int value1;
    public string value2;
    public float value3;
    public Dictionary<int, TestJsonModelInternal> internalDictionary;

    public class TestJsonModelInternal
    {
        public int[] otherValue1;
        public string[] otherValue2;
    }
}
