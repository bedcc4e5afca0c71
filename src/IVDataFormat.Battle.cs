using System;
using System.Numerics;

namespace IVDataFormat
{
    /// <summary>
    /// Rates are on the 1,000,000 scale; id is area x 100 + stage.
    /// </summary>
    [Serializable]
    public class dStage
    {
        public int id;
        public int wave;
        /// <summary>Normal monsters in each wave but the last.</summary>
        public int normalCount;
        /// <summary>Elites in the last wave; the area's last stage has its boss there instead.</summary>
        public int eliteCount;
        public BigInteger monAtk;
        public BigInteger monHp;
        /// <summary>HP added to the monsters for each wave after the first.</summary>
        public BigInteger hpInc;
        /// <summary>An elite's attack and HP are this many times a normal monster's.</summary>
        public int eliteRate;
        public int bossRate;
        public BigInteger exp;
        public BigInteger gold;
        public int dropGold;
        public BigInteger goldDrop;
        public int dropChest;
        public int chestId;
        /// <summary>
        /// The content (the index of BattleMgr's unlock windows) opened once this stage is passed;
        /// -1 for none.
        /// </summary>
        public int unlock = -1;
    }

    [Serializable]
    public class dAreaMonster
    {
        public int id;
        public int[] monsterNormal;
        public int[] monsterElite;
        public int[] monsterBoss;
    }

    /// <summary>
    /// A dungeon kind's clear rewards, one list for each level, as its diffs (rewards[level - 1]).
    /// </summary>
    [Serializable]
    public class dDungeonReward
    {
        public int kind;
        public nReward[][] rewards;
    }

    /// <summary>
    /// The exp a player level needs to reach the next one.
    /// </summary>
    [Serializable]
    public class dExp
    {
        public int lv;
        public BigInteger exp;
    }
}
