// Scene 2, GameEndless: only what the other scripts read of the endless mode, and a way home.
namespace Host
{
    public static partial class Scenes
    {
        static void BuildEndless()
        {
            Build.Audio();
            PopupCtr2 p = Build.Popup(new string[0]);
            Build.Button("Home", p.gameObject, -2.5f, 4.5f, p.backHomeBt);
            Build.Obj("GameEndless").AddComponent<GameEndless>().imSqr = Build.Sprites("endless", 7);
        }
    }
}
