/*
 * Snapshot of a RockDestroyer3 for saving: identity, pose, HP and loot, filled by the second
 * constructor and read back by Load.
 */
using System.Collections.Generic;
using UnityEngine;

public class RockES2
{
    public bool firstlevel;
    public string _name;
    public CordsES2 position;
    public Quaternion rotation;
    public float HP;
    public float maxHP;
    public string rockname;
    public int resources;
    public List<string> resourcesname = new List<string>();
    public List<int> resourcesmax = new List<int>();
    public List<int> resourcesmin = new List<int>();

    public RockES2()
    {
    }

    public RockES2(RockDestroyer3 rockDestroyer3, Transform rocktransform)
    {
        HP = rockDestroyer3.HP;
        maxHP = rockDestroyer3.maxHP;
        _name = rockDestroyer3.rockspawnID;
        position = new CordsES2(StandardCords.GetCordsPosition(rocktransform.position, false));
        rotation = rocktransform.rotation;
        rockname = rockDestroyer3.rockName;
        firstlevel = rockDestroyer3.firstLevel;
        // Stored as the enum's integer value.
        resources = (int)rockDestroyer3.resources;

        // The three lists run in parallel: index i holds one loot item's name, maximum and minimum
        // amount.
        foreach (var loot in rockDestroyer3.m_Loot)
        {
            resourcesname.Add(loot.ItemName);
            resourcesmax.Add(loot.m_MaxAmount);
            resourcesmin.Add(loot.m_MinAmount);
        }
    }
}
