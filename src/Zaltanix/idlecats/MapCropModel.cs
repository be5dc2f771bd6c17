using System;
using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>A crop's place on the map: the crop, shown once built, with a view of its plants for each crop level, and the empty crop with its dialog until then.</summary>
    [Serializable]
    public class MapCropModel
    {
        public Transform cropTransform;
        public GameObject[] levelViews = new GameObject[0];
        public EmptyCropController emptyCrop;
    }
}
