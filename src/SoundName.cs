/// <summary>
/// Effect sounds by name; the value is the index of the clip in SoundMgr's effect list, and none
/// plays nothing.
/// </summary>
public enum SoundName
{
    none,
    BtnPress,
    GetGoods,
}
