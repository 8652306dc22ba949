/*
 * Builds workbench save records from live controller state. Each newer class chains to its
 * parent's constructor and adds the fields of one more controller. Upgrade, repair and assembly
 * use the same encoding. A running action stores its time value and current package. A finished
 * result that is spawned stores -1 and the last package. An idle controller stores 0 and "None".
 */
using UnityEngine;
using WBench;

/// <summary>
/// Save record for a workbench. Each subclass adds fields, and its constructor chains to the base
/// so every field is filled.
/// Older layout with no repair fields and a different order: durability comes first here but last
/// in _V27 and _V34.
/// </summary>
[System.Serializable]
public class WorkbenchES2_V11 : SaveObject
{
    public string boardDuringFix;
    public int[] brokenPartIndex;
    public float upgradeTimeLeft;
    public string toolType;
    public int level;
    public float durability;

    /// <summary>
    /// The parameterless constructor leaves every field at its default; only the constructors that
    /// take controllers fill the record.
    /// </summary>
    public WorkbenchES2_V11() { }

    public WorkbenchES2_V11(BaseVariant variant, UpgraderController upgrade)
    {
        if (upgrade.duringAction)
        {
            // The time value is Time.time + sleepingTime - startTime. With startTime 100,
            // sleepingTime 30 and Time.time 110, it is 40.
            upgradeTimeLeft = Time.time + upgrade.sleepingTime - upgrade.startTime;
            toolType = upgrade.currentPackage.toolType.ToString();
            level = upgrade.currentPackage.currentLevel;
        }
        else
        {
            if (upgrade.currentlySpawned)
            {
                upgradeTimeLeft = -1;
                toolType = upgrade.lastCurrentPackage.toolType.ToString();
                level = upgrade.lastCurrentPackage.currentLevel;
            }
            else
            {
                upgradeTimeLeft = 0;
                toolType = "None";
                level = 0;
            }
        }

        // With no variant the board name is empty, no part indices are stored, and durability
        // keeps its default of 0.
        if (variant == null)
        {
            boardDuringFix = "";
            brokenPartIndex = new int[0];
        }
        else
        {
            boardDuringFix = variant.name;
            brokenPartIndex = new int[variant.brokenParts.Count];
            for (int i = 0; i < variant.brokenParts.Count; i++)
            {
                // A part without an interactable leaves its slot at 0.
                if (variant.brokenParts[i].interactable != null)
                {
                    brokenPartIndex[i] = variant.brokenParts[i].interactable.id;
                }
            }

            if (variant != null)
            {
                durability = variant.durability;
            }
        }
    }
}

[System.Serializable]
public class WorkbenchES2_V27 : WorkbenchES2_V11
{
    /// <summary>
    /// The V27 constructor fills these after the base constructor has filled the upgrade and
    /// variant fields.
    /// </summary>
    public float repairTimeLeft;
    public string repairToolType;
    public int repairLevel;

    public WorkbenchES2_V27() { }

    public WorkbenchES2_V27(BaseVariant variant, UpgraderController upgrade, RepairController repair) : base(variant, upgrade)
    {
        if (repair.duringAction)
        {
            repairTimeLeft = Time.time + repair.sleepingTime - repair.startTime;
            repairToolType = repair.currentPackage.toolType.ToString();
            repairLevel = repair.currentPackage.currentLevel;
        }
        else
        {
            if (repair.currentlySpawned)
            {
                repairTimeLeft = -1;
                repairToolType = repair.lastCurrentPackage.toolType.ToString();
                repairLevel = repair.lastCurrentPackage.currentLevel;
            }
            else
            {
                repairTimeLeft = 0;
                repairToolType = "None";
                repairLevel = 0;
            }
        }
    }
}

[System.Serializable]
public class WorkbenchES2_V34 : WorkbenchES2_V27
{
    public float AssemblyTimeLeft;
    public string AssemblyToolType;

    public WorkbenchES2_V34() { }

    /// <summary>
    /// Unlike upgrade and repair, assembly stores no level, only the time value and the tool type.
    /// </summary>
    public WorkbenchES2_V34(BaseVariant variant, UpgraderController upgrade, RepairController repair, AssemblyController assemblyController) : base(variant, upgrade, repair)
    {
        if (assemblyController.duringAction)
        {
            AssemblyTimeLeft = Time.time + assemblyController.sleepingTime - assemblyController.startTime;
            AssemblyToolType = assemblyController.currentPackage.toolType.ToString();
        }
        else
        {
            if (assemblyController.currentlySpawned)
            {
                AssemblyTimeLeft = -1;
                AssemblyToolType = assemblyController.lastCurrentPackage.toolType.ToString();
            }
            else
            {
                AssemblyTimeLeft = 0;
                AssemblyToolType = "None";
            }
        }
    }
}
