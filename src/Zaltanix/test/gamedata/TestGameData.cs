/*
 * Integration test that deserializes game data from a JSON file into a TestData object. It first
 * resolves the JSON system and the static game model and places the model in data.gameData. It
 * then reads Tests/GameData/game_data.json under Application.dataPath, populates data from that
 * text, logs every building in the model and passes.
 */
using System;
using System.IO;
using zaltanix.corebase;
using zaltanix.json;
using UnityEngine;
using Zenject;

namespace zaltanix.test.gamedata
{
    
    [IntegrationTest.DynamicTest("TestGameData")]
    public class TestGameData: MonoBehaviour
    {
        [HideInInspector]
        public IJsonSystem jsonSystem;
        /// <summary>
        /// Not created here; ResolveReferences writes gameData into it, so it must already be set.
        /// </summary>
        public TestData data;

        [HideInInspector]
        public string json;
        
        private void Start()
        {
            ResolveReferences();
            DoTest();
        }

        private void ResolveReferences()
        {
            SceneContext sc = FindObjectOfType<SceneContext>();
            DiContainer di = sc.Container;

            jsonSystem = di.Resolve<IJsonSystem>();
            data.gameData = di.Resolve<IGameStaticModel>();
            
            // The path is built from Application.dataPath, so the file is looked up inside the
            // project's data folder.
            json = File.ReadAllText(Application.dataPath + "/Tests/GameData/game_data.json");
        }

        private void DoTest()
        {
            try
            {
                Debug.Log("#Test# Deserializing Json: " + json);
                // PopulateObject fills the existing data object rather than creating a new one, so
                // the model assigned above stays in place unless the JSON replaces it.
                jsonSystem.PopulateObject(json, data);
            }catch(Exception e)
            {
                IntegrationTest.Fail("Failed to deserialize json. Error: " + e);
            }

            foreach (var buildingId in data.gameData.Buildings)
            {
                Debug.Log("#Test# " + buildingId);
            }
            
            IntegrationTest.Pass();
        }
        
    }
}
