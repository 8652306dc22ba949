using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Mirror;
using UnityEngine;
using Xunit;

/// <summary>J68: co-op sync of a storage container through Command/ClientRpc on the host. Start: the host started
/// (NetworkManager.StartHost, its player spawned), the building's network object spawned and its
/// GameObjectSynchronizer initialized on the storage, as NetworkBuilding.Initialize does; the monitor's close and open
/// are its DoOnExit/DoOnInteract events (the touchscreen camera is not in the scene); the slots are set up as the
/// storage's panel does once built. Closing sends the slots
/// (CmdSynchronizeState); opening asks the server's state (CmdGetState) and restores the slots from it.</summary>
public class J68_CoopContainerSync : EngineTest
{
    [Fact]
    public void CloseSendsSlotsOpenRestoresThem()
    {
        var scene = GameScene.Build();
        var ore = scene.AddItem("Iron Ore", 40, 20);

        var manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        var playerPrefab = new GameObject("NetworkPlayer");
        playerPrefab.SetActive(false);
        playerPrefab.AddComponent<NetworkIdentity>();
        manager.playerPrefab = playerPrefab;
        manager.StartHost();
        Frames(2);
        Assert.NotNull(NetworkClient.localPlayer);

        var net = new GameObject("NetworkBuilding");
        net.AddComponent<NetworkIdentity>();
        var synchronizer = net.AddComponent<GameObjectSynchronizer>();
        var server = net.GetComponent<ComponentStateServerContainer>();   // required by the synchronizer
        NetworkServer.Spawn(net);

        var storage = new GameObject("Storage");
        var monitor = storage.AddComponent<Monitor2>();
        var slots = scene.Container(storage, "Slots", 3);
        var sync = slots.gameObject.AddComponent<MarsCoopItemContainerSync>();
        Set(sync, "monitor2", monitor);
        Set(sync, "itemContainer", slots);
        GameScene.Deserialized(storage);
        slots.Setup();   // the slots made, as the storage's panel does once built
        Frames(1);

        synchronizer.Initialize(storage);
        Frames(3);
        Assert.True(server.Initialized);
        Assert.True(synchronizer.Initialized);

        // The player puts ore in and closes the monitor: the server keeps the slots.
        Assert.True(slots.TryAddItem(ore, 7, out _));
        monitor.DoOnExit.Invoke();

        // The slot is emptied here (another player's view); opening the monitor restores it from the server.
        slots.ItemHolders[0].SetItem(null);
        Assert.False(slots.ItemHolders[0].HasItem);
        monitor.DoOnInteract.Invoke();
        Assert.True(slots.ItemHolders[0].HasItem);
        Assert.Equal("Iron Ore", slots.ItemHolders[0].CurrentItem.Name);
        Assert.Equal(7, slots.ItemHolders[0].CurrentItem.CurrentInStack);
        Assert.False(slots.ItemHolders[1].HasItem);
    }
}
