// Scene 7, GameMatch3.
namespace Host
{
    public static partial class Scenes
    {
        static void BuildMatch3()
        {
            Build.Audio();
            Build.Popup(new[] { "Shop" });
        }
    }
}
