// Scene 5, GameTrigon.
namespace Host
{
    public static partial class Scenes
    {
        static void BuildTrigon()
        {
            Build.Audio();
            Build.Popup(new[] { "Shop" });
        }
    }
}
