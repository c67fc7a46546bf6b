// Scene 4, GameMerged.
namespace Host
{
    public static partial class Scenes
    {
        static void BuildMerged()
        {
            Build.Audio();
            Build.Popup(new[] { "Shop" });
        }
    }
}
