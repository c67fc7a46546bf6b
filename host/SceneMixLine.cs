// Scene 6, GameMixLine.
namespace Host
{
    public static partial class Scenes
    {
        static void BuildMixLine()
        {
            Build.Audio();
            Build.Popup(new[] { "Shop" });
        }
    }
}
