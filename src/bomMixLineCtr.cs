/// <summary>
/// Plays its one animation and hides when it completes, as smokeCtr does.
/// </summary>
public class bomMixLineCtr : smokeCtr {
}
