/*
 * Checks that repeated JsonConvert.PopulateObject calls merge into an existing dictionary of
 * objects instead of replacing it. Three JSON strings are applied in turn to one ResultTest: the
 * first creates "uno", the second updates only uno's value2, and the third adds "dos". After each
 * one, asserts confirm that earlier fields survive. A reference to uno taken after the first pass
 * must also see the later update.
 */
using UnityEngine;
using zaltanix.coreserver.engine;
using zaltanix.corebase;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

[IntegrationTest.TimeoutAttribute(30f), IntegrationTest.DynamicTestAttribute("TestWebEngine")]
public class TestDeserializerJson : MonoBehaviour  {
	private void Start()
	{
        ResultTest res = new ResultTest();

        string str = "{ 'data' : { 'uno' : { 'value' : 'valor 1', 'value2' : 'valor 2' } } }";
        JsonConvert.PopulateObject(str,res);
        IntegrationTest.Assert(res.data.ContainsKey("uno"), "t1: uno no se ha creado");
        IntegrationTest.Assert(res.data["uno"].value == "valor 1", "t1: valor 1 incorrecto de uno");
        IntegrationTest.Assert(res.data["uno"].value2 == "valor 2", "t1: valor2 incorrecto de uno");
        ComplexData cRef = res.data["uno"];

        str = "{ 'data' : { 'uno' : {  'value2' : 'valor nuevo' } } }";
        JsonConvert.PopulateObject(str, res);
        IntegrationTest.Assert(res.data.ContainsKey("uno"), "t2: uno ya no existe");
        IntegrationTest.Assert(res.data["uno"].value == "valor 1", "t2: value de uno ya no tiene el valor correcto");
        IntegrationTest.Assert(res.data["uno"].value2 == "valor nuevo", "t2: value2 no tiene el valor nuevo");

        str = "{ 'data' : { 'dos' : { 'value2' : 'valor nuevo' } } }";
        JsonConvert.PopulateObject(str, res);
        IntegrationTest.Assert(res.data.ContainsKey("uno"), "t3: uno ya no existe");
        IntegrationTest.Assert(res.data["uno"].value == "valor 1", "t3: value de uno ya no tiene el valor correcto");
        IntegrationTest.Assert(res.data["uno"].value2 == "valor nuevo", "t3: value2 de uno no conserva el valor");
        IntegrationTest.Assert(res.data["dos"].value2 == "valor nuevo", "t3: no se ha creado dos");
        IntegrationTest.Assert(cRef.value2 == "valor nuevo", "La referencia c a ComplexData no tiene el valor nuevo");

        IntegrationTest.Pass();
    }

    private class ResultTest
    {
        private Dictionary<string, ComplexData> _data = new Dictionary<string, ComplexData>();

        /// <summary>
        /// Replace makes the serializer build a new dictionary and pass it to the setter instead of
        /// filling the one the getter returns, so the merge logic below runs on every populate.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ComplexData> data {
            get => _data;
            // Keys not yet present are added as given. For an existing key, the incoming object is
            // re-serialized without null fields and populated onto the stored instance. Example:
            // the second JSON yields value null and value2 "valor nuevo", which serializes to
            // value2 alone, so "valor 1" stays and the same instance gains the new value2.
            set
            {
                foreach (KeyValuePair<string,ComplexData> kv in value)
                {
                    if(!_data.ContainsKey(kv.Key))
                    {
                        _data[kv.Key] = kv.Value;
                        continue;
                    }
                    JsonConvert.PopulateObject(JsonConvert.SerializeObject(kv.Value, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore }),_data[kv.Key]);
                }
            }
        }
    }
    private class ComplexData
    {
        public string value;
        public string value2;
    }
}
