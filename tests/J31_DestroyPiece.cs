using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J31: a piece destroyed by a fatal hit (its EntityEventHandler's ChangeHealth → Death) deletes its saved record
/// (BuildingData.DeleteData) and announces the destruction; the other piece's record stays.</summary>
public class J31_DestroyPiece : EngineTest
{
    [Fact]
    public void FatalHitDeletesOnlyThatPiecesRecord()
    {
        var scene = GameScene.Build();
        var prefab = BuildingPieces.Plain("Crate");
        var first = BuildingPieces.Place(scene, prefab, new Vector3(0, 0, 0));
        var second = BuildingPieces.Place(scene, prefab, new Vector3(10, 0, 0));
        Assert.NotEqual(first.ID, second.ID);
        BuildingData.save();
        Assert.True(ES2.Exists("BuildingData?tag=" + first.ID));
        Assert.True(ES2.Exists("BuildingData?tag=" + second.ID));

        var destroyed = new List<string>();
        scene.GameEvents.OnBuildingDestroyed += destroyed.Add;
        var entity = first.GetComponent<EntityEventHandler>();
        Hit(entity, -30f); // not fatal: the piece stands
        Assert.Equal(70f, entity.Health.Get());
        Assert.True(ES2.Exists("BuildingData?tag=" + first.ID));
        Assert.Empty(destroyed);

        Hit(entity, -500f);
        Assert.Equal(0f, entity.Health.Get());
        Assert.False(ES2.Exists("BuildingData?tag=" + first.ID));
        Assert.True(ES2.Exists("BuildingData?tag=" + second.ID));
        Assert.Equal(new[] { "Crate" }, destroyed);
    }

    static void Hit(EntityEventHandler entity, float delta)
        => entity.ChangeHealth.Try(new HealthEventData(delta), EntityEventHandler.DamageType.Default, true);
}
