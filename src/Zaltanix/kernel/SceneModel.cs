using System;

namespace zaltanix.kernel
{
    /// <summary>A scene the kernel can enter: its id and scene name, and, once entered, its load progress and controller.</summary>
    [Serializable]
    public class SceneModel
    {
        public int id;
        public string sceneName;

        [NonSerialized] public float loadProgress;
        [NonSerialized] public SceneController sceneController;
    }
}
