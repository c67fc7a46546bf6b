// Scene 3, GamePuzzle.
namespace Host
{
    public static partial class Scenes
    {
        static void BuildPuzzle()
        {
            Build.Audio();
            Build.Popup(new[] { "Shop" });
        }
    }
}
