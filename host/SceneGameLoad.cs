// Scene 0, GameLoad: the object that prepares the game and opens the menu.
namespace Host
{
    public static partial class Scenes
    {
        static void BuildGameLoad()
        {
            Build.Obj("GameLoad").AddComponent<GameLoad>();
        }
    }
}
