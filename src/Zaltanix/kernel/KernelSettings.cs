using System;
using System.Collections.Generic;

namespace zaltanix.kernel
{
    /// <summary>The game's scenes and the one the kernel enters first.</summary>
    [Serializable]
    public class KernelSettings
    {
        public List<SceneModel> scenes = new List<SceneModel>();
        public int initialSceneId;

        public SceneModel GetSceneById(int id)
        {
            return scenes.Find(scene => scene.id == id);
        }
    }
}
