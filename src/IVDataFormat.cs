namespace IVDataFormat
{
    /// <summary>
    /// Size class of a monster or an object; it picks the height of its HP bar.
    /// </summary>
    public enum eMonsterType
    {
        SmalllMonster,
        MediumMonster,
        BigMonster,
        SmallObject,
        MediumObject,
        BigObject
    }
}
