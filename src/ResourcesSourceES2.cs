/*
 * Serializable snapshot of a resource source for saving: its position converted through
 * StandardCords into a CordsES2, rotation, scale, progress, generated part count, building id and
 * destroyed flag.
 */
using System;
using EasyBuildSystem.Features.Scripts.Core.Base.Builder.Pieces;
using UnityEngine;

[Serializable]
public class ResourcesSourceES2
{
    public float Progres;
    public int completMax;
    public int BuildingID;
    public bool isDestoyed;
    public bool canRemove;
    public CordsES2 Position;
    public Vector3 Localscale;
    public Quaternion Rotation;


    public ResourcesSourceES2()
    {
    }

    /// <summary>
    /// Every record built here is marked removable; the parameterless constructor leaves every
    /// field at its default.
    /// </summary>
    public ResourcesSourceES2(Vector3 position, Quaternion rotation, Vector3 localscale,
        ResourcesSourcue resourcessource, bool isdestroyed)
    {
        Position = new CordsES2(StandardCords.GetCordsPosition(position, false));
        Rotation = rotation;
        Localscale = localscale;
        Progres = resourcessource.progresbar;
        completMax = resourcessource.generatedparts;
        BuildingID = resourcessource.BuildingID;
        canRemove = true;
        isDestoyed = isdestroyed;
    }

   
}
