// The build's scene list: one builder per scene, by build index and name.
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Indices must keep this order: PopupCtr2.okLoadGame(sw) loads index sw + 2, so trigon (sw
        /// 3) opens 5, and backHomeBt loads 1.
        /// </summary>
        public static void RegisterAll()
        {
            SceneManager.Register(0, "GameLoad", BuildGameLoad);
            // GameLoad opens this scene by the name "Menu", not by its index.
            SceneManager.Register(1, "Menu", BuildMenu);
            SceneManager.Register(2, "GameEndless", BuildEndless);
            SceneManager.Register(3, "GamePuzzle", BuildPuzzle);
            SceneManager.Register(4, "GameMerged", BuildMerged);
            SceneManager.Register(5, "GameTrigon", BuildTrigon);
            SceneManager.Register(6, "GameMixLine", BuildMixLine);
            SceneManager.Register(7, "GameMatch3", BuildMatch3);
        }
    }
}
